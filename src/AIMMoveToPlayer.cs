/*
 * Pushes the handle toward the player each call with a constant-size force from the setting keyed
 * by settings[0].
 */
using UnityEngine;
 
[CreateAssetMenu(menuName = "Gameplay/Movements/AIMMoveToPlayer", fileName = "AIMMoveToPlayer")]
public class AIMMoveToPlayer : AIMovement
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
        // Only a null additional array turns the hinge limits and spring back on; with an array,
        // the joints keep the state an earlier move left them in.
        if (additional == null)
        {
            bladeHinge.useLimits = true;
            bladeSpring.enabled = true;   
        }
        
        var playerPos = (Vector2)player.transform.position;
        Vector2 dif = playerPos - handle.position;
        Vector3 norm = Vector3.Normalize(dif);

        handle.AddForce(norm * manager.GetSettingValue(settings[0]));
    }
}
