/*
 * Pushes the handle sideways with the spring joint on, using the force from the setting keyed by
 * settings[0].
 */
using UnityEngine;
 
[CreateAssetMenu(menuName = "Gameplay/Movements/AIMLeftRightMove", fileName = "AIMLeftRightMove")]
public class AIMLeftRightMove : AIMovement
{
    public override void ProcessFrameBehaviour(Rigidbody2D blade, Rigidbody2D handle, SwordController player, SettingsSaver manager, int[] settings, float[] additional)
    {
        if (settings.Length < 1)
        {
            Debug.Log("AI ERROR! No Setting for Move provided");
            return;
        }
        var bladeSpring = blade.GetComponent<SpringJoint2D>();
        bladeSpring.enabled = true;
        // Any non-null additional array, even an empty one, selects left; only null selects right.
        if (additional != null)
        {
            handle.AddForce(Vector3.left * manager.GetSettingValue(settings[0]));   
        }
        else
        {
            handle.AddForce(Vector3.right * manager.GetSettingValue(settings[0]));    
        }
    }
}
