/*
 * Clamps the attached Rigidbody2D's linear and angular speed every frame to limits read from
 * settings; a limit of zero or less turns that clamp off.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class RigibodyLimiter : MonoBehaviour
{
    Rigidbody2D body;
    
    void Awake()
    {
        body = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        float linerVelLimit = SettingsManager.GetFloatValue(SettingType.LinearVelocityLimit);
        float angularVelLimit = SettingsManager.GetFloatValue(SettingType.AngularVelocityLimit);

        if (linerVelLimit > 0)
        {
            // The setting is compared with the squared speed, so a limit of 25 caps the speed at 5
            // while keeping its direction.
            if (body.velocity.sqrMagnitude > linerVelLimit)
            {
                body.velocity = body.velocity.normalized * Mathf.Sqrt(linerVelLimit);
            }
        }
        if (angularVelLimit > 0)
        {
            if (Mathf.Abs(body.angularVelocity) > angularVelLimit)
            {
                // The sign is kept so that a spin of -900 with a limit of 600 becomes -600.
                float sign = body.angularVelocity >= 0 ? 1 : -1;
                body.angularVelocity = angularVelLimit * sign;
            }
        }
    }
}
