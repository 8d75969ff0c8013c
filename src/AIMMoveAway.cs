/*
 * Pushes the handle straight away from the player with a constant-size force from the setting
 * keyed by settings[0], with the hinge limits and the spring turned back on.
 */
using UnityEngine;
 
[CreateAssetMenuAttribute(menuName = "Gameplay/Movements/AIMMoveAway", fileName = "AIMMoveAway")]
public class AIMMoveAway : AIMovement
{
    public override void ProcessFrameBehaviour(Rigidbody2D blade, Rigidbody2D handle, SwordController player, SettingsSaver manager, int[] settings, float[] additional)
    {
        if (settings.Length < 1)
        {
            Debug.Log("AI ERROR! No Setting for Move provided");
            return;
        }
        
        var bladeHinge = blade.GetComponent<HingeJoint2D>();
        var bladeSpring = blade.GetComponent<SpringJoint2D>();
        bladeHinge.useLimits = true;
        bladeSpring.enabled = true;
        
        var playerPos = (Vector2)player.transform.position;
        Vector2 dif = playerPos - handle.position;
        // Negating the normalized direction makes it point from the player toward the handle.
        Vector3 norm = -Vector3.Normalize(dif);

        handle.AddForce(norm * manager.GetSettingValue(settings[0]));
    }
}
