/*
 * Drives the player's sword from two joysticks on each physics step. It first reloads speeds,
 * thresholds, masses and drags from settings, so changes take effect live. It then pulls the mass
 * body toward JoystickTarget while the move stick is dragged, and turns the blade toward the aim
 * while the other stick is. When a stick is released, its body's gravity scale goes back to 1, and
 * nothing runs while the game state is Stop.
 */
using UnityEngine;

public class DoubleSwordController : MonoBehaviour
{
    public Rigidbody2D Blade;

    public Transform JoystickTarget;
    public Transform DirectionTarget;
    public Rigidbody2D mass;

    private Rigidbody2D rg;

    public float JoypadSpeed = 10f;
    public float RotationSpeed = 5f;
    public float RotationThreshold = 5f;
    public float RangeSquare = 1f;

    private void Awake()
    {
        rg = GetComponent<Rigidbody2D>();

        // The blade's centre of mass is placed at its hinge anchor, so torque turns it about the
        // joint.
        Blade.centerOfMass = Blade.GetComponent<HingeJoint2D>().anchor;
    }

    private void FixedUpdate()
    {
        if (MainGameManager.State == MainGameManager.GameState.Stop)
        {
            return;
        }

        JoypadSpeed = SettingsManager.GetFloatValue(SettingType.PlayerSpeed);
        RangeSquare = SettingsManager.GetFloatValue(SettingType.TargetThreshold);
        RotationSpeed = SettingsManager.GetFloatValue(SettingType.PlayerRotationSpeedValue);
        RotationThreshold = SettingsManager.GetFloatValue(SettingType.PlayerRotationThresholdValue);
        rg.mass = SettingsManager.GetFloatValue(SettingType.HandleMass);
        rg.angularDrag = SettingsManager.GetFloatValue(SettingType.HandleAngularDrag);
        rg.drag = SettingsManager.GetFloatValue(SettingType.HandleLinearDrag);

        Blade.mass = SettingsManager.GetFloatValue(SettingType.BladeMass);
        Blade.angularDrag = SettingsManager.GetFloatValue(SettingType.HandleAngularDrag);
        Blade.drag = SettingsManager.GetFloatValue(SettingType.BladeLinearDrag);

        // Movement is applied before rotation on every step.
        DragSwordWithJoypad(mass);
        RotateSword(Blade);
    }

    private void RotateSword(Rigidbody2D blade)
    {
        if (DoubleJoystickController.IsDragging)
        {
            // The direction runs from DirectionTarget to the handle body; Atan2 plus 90 makes 0
            // point straight down, and values above 180 wrap to negative.
            var dif = rg.transform.position - DirectionTarget.position;
            Vector3 norm = Vector3.Normalize(dif);

            float angle = Mathf.Atan2(norm.y, norm.x) * Mathf.Rad2Deg + 90f;
            if (angle > 180)
            {
                angle -= 360;
            }

            var difAngle = Mathf.DeltaAngle(blade.rotation, angle);
            // Within half the threshold no torque is added, and below four times it the torque is
            // scaled down: with threshold 5, a 10 degree gap gives 10/20*0.5 = 0.25 of
            // RotationSpeed.
            if (Mathf.Abs(difAngle) < RotationThreshold / 2f) return;

            float koef = 1f;
            if (Mathf.Abs(difAngle) < RotationThreshold * 4)
            {
                koef = Mathf.Abs(difAngle) / (RotationThreshold * 4);
                koef *= 0.5f;
            }

            if (difAngle < 0)
            {
                blade.AddTorque(-RotationSpeed * koef);
            }
            else
            {
                blade.AddTorque(RotationSpeed * koef);
            }

            // The blade has no gravity only while the aim stick is held.
            blade.gravityScale = 0;
        }
        else
        {
            blade.gravityScale = 1;
        }
    }

    private void DragSwordWithJoypad(Rigidbody2D handle)
    {
        if (NewJoystickController.IsDragging)
        {
        
            // This is a squared distance, so RangeSquare is compared as a squared range.
            var difference = (handle.transform.position - JoystickTarget.position).sqrMagnitude;

            if (difference < RangeSquare)
            {
                return;
            }

            var strengthKoef = 1f;
            if (difference < RangeSquare * 2)
            {
                // Between one and two times RangeSquare the force ramps from 0 up to 1: a squared
                // distance of 1.5 with RangeSquare 1 gives 0.5.
                strengthKoef = difference / RangeSquare - 1;
            }

            var dif = JoystickTarget.position - handle.transform.position;
        
            Vector3 norm = Vector3.Normalize(dif);
        
            handle.AddForce(norm * JoypadSpeed * strengthKoef);
            // While the handle is dragged its gravity is off, so only the stick force moves it.
            handle.gravityScale = 0;   
        }
        else
        {
            handle.gravityScale = 1;
        }
    }
}
