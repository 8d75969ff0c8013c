/*
 * Puts a sword into its end-of-round state. Win and Loose set the handle's gravity from settings,
 * set the blade's gravity to zero and stop the connecting hinge's motor; Loose also clears the
 * physics materials of both bodies.
 */
using UnityEngine;

public class BaseSwordManipulator : MonoBehaviour
{
    public Rigidbody2D Handle;
    public Rigidbody2D Blade;
    public HingeJoint2D Connection;

    /// <summary>
    /// Callback type that receives the sword's transform; SwordDied holds the subscribers.
    /// </summary>
    public delegate void SwordDiedAction(Transform diedSword);

    public SwordDiedAction SwordDied;

    public void Win()
    {
        Handle.gravityScale = SettingsManager.GetFloatValue(SettingType.WinnerGravity);
        Blade.gravityScale = 0;
        Connection.useMotor = false;
    }

    public void Loose()
    {
        Handle.gravityScale = SettingsManager.GetFloatValue(SettingType.DEPRECATED_LooserGravity);
        Blade.gravityScale = 0;
        Blade.sharedMaterial = null;
        Handle.sharedMaterial = null;
        Connection.useMotor = false;
    }
}
