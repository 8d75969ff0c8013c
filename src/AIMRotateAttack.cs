/*
 * Spins the blade by adding the same torque each call, taken from the setting keyed by
 * settings[0]; a negative setting spins it the other way.
 */
using UnityEngine;
 
[CreateAssetMenuAttribute(menuName = "Gameplay/Movements/AIMRotateAttack", fileName = "AIMRotateAttack")]
public class AIMRotateAttack : AIMovement
{
    public override void ProcessFrameBehaviour(Rigidbody2D blade, Rigidbody2D handle, SwordController player, SettingsSaver manager, int[] settings, float[] additional)
    {
        if (settings.Length < 1)
        {
            Debug.Log("AI ERROR! No Setting for Move provided");
            return;
        }
        var bladeHinge = blade.GetComponent<HingeJoint2D>();
        // Hinge limits are turned off so the blade can turn all the way round; the spring joint is
        // left as it is.
        bladeHinge.useLimits = false;
        
        blade.AddTorque(manager.GetSettingValue(settings[0]), ForceMode2D.Force);
    }
}
