using UnityEngine;

/// <summary>
/// The face on a sword's blade and the only way damage reaches a sword: every hit goes through
/// GetAHit, which raises HeadControllerHit (SwordHealth takes the damage, CameraManager shakes).
/// Blades and arrows that touch the head deal their head damage (BladeController.Damage), the
/// player's stab blade entering it deals StabBladeController.GetDamage; spells, the boss's super
/// blade and laser call GetAHit themselves, and blades deal their blade damage through
/// BladeController.
/// </summary>
public class HeadController : MonoBehaviour
{
    public delegate void HeadHitAction(HeadController head, float damage);

    public event HeadHitAction HeadControllerHit;

    public bool Immortal;

    [Header("Visuals")]
    public ImageAnimator SpriteBlood;
    public EmotionsController Emotions;

    /// <summary>
    /// magic is true for spells and the boss's attacks; it does not change the hit. Nothing happens
    /// while Immortal. A hit on the player's head breaks the player's combo.
    /// </summary>
    public void GetAHit(float damage, bool magic)
    {
        if (Immortal)
        {
            return;
        }

        if (SpriteBlood != null)
        {
            SpriteBlood.Play();
        }

        if (IsPlayerHead())
        {
            var blade = GetComponentInParent<BladeController>();
            if (blade != null && blade.Combo != null)
            {
                blade.Combo.ResetCombo();
            }
        }

        if (HeadControllerHit != null)
        {
            HeadControllerHit(this, damage);
        }
    }

    public void SetEmotion(EmotionsController.Emotion emotion, float duration)
    {
        if (Emotions != null)
        {
            Emotions.ShowEmotion(emotion, duration);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only a collider that is itself a blade or an arrow hurts (another head or a handle does
        // not), and only one of the other side: the player's blades hurt enemy heads, every other
        // blade hurts the player's head, so no sword hurts itself or its own side.
        var blade = collision.collider.GetComponent<BladeController>();
        if (blade != null && blade.CompareTag("PlayerBlade") != IsPlayerHead() && blade.Damage > 0)
        {
            GetAHit(blade.Damage, false);
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // The player's stab blade hurts enemy heads, by how near its center it lands.
        var stab = collider.GetComponent<StabBladeController>();
        if (stab != null && !IsPlayerHead())
        {
            var damage = stab.GetDamage(transform.position);
            if (damage > 0)
            {
                GetAHit(damage, false);
            }
        }
    }

    private bool IsPlayerHead()
    {
        return CompareTag("PlayerHead");
    }
}
