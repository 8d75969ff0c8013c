/*
 * Sets and applies the stab blade's damage. Update takes base head and blade damage from the
 * settings for the current mode and adds the combo bonus. GetDamage and GetBladeDamage scale that
 * by the contact's distance from the center transform. When a blade or hard object carrying a head
 * touches it, the head is damaged, the combo grows and the object is knocked away.
 */
using UnityEngine;

public class StabBladeController : MonoBehaviour
{
    public float MaxDamage = 10f;
    public float MaxBladeDamage;
    public Transform center;
    public ComboController Combo;
    public WavesManager WavesManager;

    /// <summary>
    /// Damage is recomputed when the stab blade appears and every frame, so the combo bonus and live
    /// settings apply to the next hit.
    /// </summary>
    private void OnEnable()
    {
        Update();
    }

    void Update()
    {
        if (WavesManager.InfiniteMode)
        {
            MaxDamage = SettingsManager.GetFloatValue(SettingType.InfiniteStabHeadDamage) + Combo.AdditionalHeadDamage();
            MaxBladeDamage = SettingsManager.GetFloatValue(SettingType.InfiniteStabBladeDamage) + Combo.AdditionalBladeDamage();
        }
        else
        {
            MaxDamage = SettingsManager.GetFloatValue(SettingType.StabHeadDamage) + Combo.AdditionalHeadDamage();
            MaxBladeDamage = SettingsManager.GetFloatValue(SettingType.StabBladeDamage) + Combo.AdditionalBladeDamage();
        }
    }

    public float GetDamage(Vector3 contactPoint)
    {
        float damage = MaxDamage * MultiplierForContact(contactPoint);
        return Mathf.Max(0.0f, damage);
    }

    public float GetBladeDamage(Vector3 contactPoint)
    {
        float damage = MaxBladeDamage * MultiplierForContact(contactPoint);
        return Mathf.Max(0.0f, damage);
    }

    private float MultiplierForContact(Vector3 contactPoint)
    {
        // The difference is cut to 2D, so depth is ignored. The multiplier falls linearly from 1
        // at the center to 0 at distance 3, e.g. 1.5 units away gives 0.5; farther contacts give a
        // negative value and the callers clamp the damage to zero.
        Vector2 delta = contactPoint - center.position;
        float distance = delta.magnitude;
        return 1 - distance / 3;
    }


    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Blade") ||
            collider.gameObject.CompareTag("HardThing"))
        {
            HeadController head = collider.gameObject.GetComponentInChildren<HeadController>();

            if (head != null)
            {
                head.GetAHit(GetBladeDamage(collider.transform.position), false);
                if (Combo)
                {
                    Combo.AddCombo();
                }
                // The push points from the stab blade to the hit object and is normalized, so its
                // size comes only from the setting, whatever the distance.
                Vector3 forceDirection = collider.transform.position - transform.position;
                collider.attachedRigidbody.AddForce(forceDirection.normalized * SettingsManager.GetFloatValue(SettingType.StabThrowEnemiesForce), ForceMode2D.Impulse);
            }
        }
    }
}
