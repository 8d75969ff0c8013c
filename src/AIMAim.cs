/*
 * Turns the blade toward the player by torque alone, each time it is called. It frees the hinge
 * limits, turns the spring off, finds the angle from the handle to the player and pushes the
 * blade's rotation toward that angle, easing off near it. The torque comes from the setting keyed
 * by settings[0].
 */
using System;
using UnityEngine;
 
[CreateAssetMenu(menuName = "Gameplay/Movements/AIMAim", fileName = "AIMAim")]
public class AIMAim : AIMovement
{
    public override void ProcessFrameBehaviour(Rigidbody2D blade, Rigidbody2D handle, SwordController player, SettingsSaver manager, int[] settings, float[] additional)
    {
        if (settings.Length < 1)
        {
            Debug.Log("AI ERROR! No Setting for Move provided");
            return;
        }
        var bladeHinge = blade.GetComponent<HingeJoint2D>();
        bladeHinge.useLimits = false;
        var bladeSpring = blade.GetComponent<SpringJoint2D>();
        bladeSpring.enabled = false;

        var playerPos = (Vector2)player.transform.position;
        Vector2 dif = playerPos - handle.position;
        Vector3 norm = Vector3.Normalize(dif);
        
        float threshold = 7;
        
        // Atan2 plus 90 makes 0 mean straight down, and results above 180 wrap to negative: 135
        // from Atan2 becomes 225 and then -135.
        float angle = Mathf.Atan2(norm.y, norm.x) * Mathf.Rad2Deg + 90f;
        if (angle > 180)
        {
            angle -= 360;
        }
        
        var difAngle = Mathf.DeltaAngle(blade.rotation, angle);
        if (Mathf.Abs(difAngle) < threshold / 2f) return;

        float koef = 1f;
        // With threshold 7 no torque is added under 3.5 degrees, and under 28 degrees the torque
        // is scaled down: a 14 degree gap gives 14/28*0.5 = 0.25 of full.
        if (Mathf.Abs(difAngle) < threshold * 4)
        {
            koef = Mathf.Abs(difAngle) / (threshold * 4);
            koef *= 0.5f;
        }

        float value = manager.GetSettingValue(settings[0]);
        if (difAngle < 0)
        {
            blade.AddTorque(-value * koef);
        }
        else
        {
            blade.AddTorque(value * koef);
        }
    }
}
