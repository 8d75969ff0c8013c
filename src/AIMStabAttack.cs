/*
 * Thrusts the blade along a direction given in additional, with the hinge limits and the spring
 * turned off.
 */
using UnityEngine;
 
[CreateAssetMenuAttribute(menuName = "Gameplay/Movements/AIMStabAttack", fileName = "AIMStabAttack")]
public class AIMStabAttack : AIMovement
{
    public override void ProcessFrameBehaviour(Rigidbody2D blade, Rigidbody2D handle, SwordController player, SettingsSaver manager, int[] settings, float[] additional)
    {
        if (settings.Length < 1)
        {
            Debug.Log("AI ERROR! No Setting for Stab Attack provided");
            return;
        }

        var bladeHinge = blade.GetComponent<HingeJoint2D>();
        bladeHinge.useLimits = false;
        var bladeSpring = blade.GetComponent<SpringJoint2D>();
        bladeSpring.enabled = false;

        // additional must hold at least two values, x then y; the vector is not normalized, so its
        // length scales the force.
        var direction = new Vector3(additional[0], additional[1]);
        
        blade.AddForce(manager.GetSettingValue(settings[0])*direction, ForceMode2D.Force);
    }
}
