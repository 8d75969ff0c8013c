/*
 * Keeps the handle near the world origin with the spring on. With additional data the handle is
 * only pulled toward the origin. Without it, the handle chases the player while it is within range
 * of the origin and is pulled back once it is outside.
 */
using UnityEngine;
 
[CreateAssetMenuAttribute(menuName = "Gameplay/Movements/AIMMoveAroundCenter", fileName = "AIMMoveAroundCenter")]
public class AIMMoveAroundCenter : AIMovement
{
    public override void ProcessFrameBehaviour(Rigidbody2D blade, Rigidbody2D handle, SwordController player, SettingsSaver manager, int[] settings, float[] additional)
    {
        // Without additional data the move reads a second setting, the range around the origin.
        if (settings.Length < (additional == null ? 2 : 1))
        {
            Debug.Log("AI ERROR! No Setting for Move provided");
            return;
        }
        
        var bladeSpring = blade.GetComponent<SpringJoint2D>();
        bladeSpring.enabled = true;
        
        // The negated position is the vector from the handle to the world origin.
        var dif = -handle.transform.position;
        if (additional != null)
        {
            // No force is added within 0.1 units of the origin, which is 0.01 squared.
            if (dif.sqrMagnitude >= 0.01f)
                handle.AddForce(dif.normalized * manager.GetSettingValue(settings[0]));
        }
        else
        {
            var playerPos = (Vector2)player.transform.position;
            Vector2 playerDif = playerPos - handle.position;
            Vector3 norm = Vector3.Normalize(playerDif);

            // The threshold settings[1] is compared against the squared distance from the origin.
            if (dif.sqrMagnitude < manager.GetSettingValue(settings[1]))
            {
                handle.AddForce(norm * manager.GetSettingValue(settings[0]));    
            }
            else
            {
                // This direction is not normalized, so the pull grows with distance: at 3 units
                // out it is three times the setting value.
                handle.AddForce(dif * manager.GetSettingValue(settings[0]));
            }
             
        }
    }
}
