/*
 * Gives a blade its hit effects. Update plays swoosh particles once the blade has spun fast for
 * long enough. A fast collision with another blade, a hard thing or the player's handle plays
 * sparks and a sound. It can also damage a head found under the struck collider and count a combo
 * hit.
 */
using UnityEngine;

public class BladeController : MonoBehaviour
{
    public float Damage = 10;
    public float MaxAngularVelocity = 500f;
    public float MaxVelocity = 10f;
    public float BladeDamage;
    public float SwoofForce = 2.0f;
    public float TimeToSwoosh = 0.7f;
    public float SwooshVelocity = 700f;
    
    public ComboController Combo;

    [Header("Sparks visual settings")]
    public ParticleSystem Sparks;

    public ImageAnimator SpriteSparks;

    [Header("Swoof visual settings")]
    public ParticleSystem SwoofParticles;
    /// <summary>
    /// Seconds the blade has spent at swoosh speed without a break.
    /// </summary>
    private float swooshTimer = 0f;

    private Rigidbody2D rb;

    private RandomSoundPlayer hitSound;
    
    public bool ThrowAttack = false;
    
    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        hitSound = GetComponent<RandomSoundPlayer>();
    }

    private void Update()
    {
        if (SwoofParticles == null)
        {
            return;
        }

        // With SwooshVelocity 700 and TimeToSwoosh 0.7, the particles start after 0.7 s at 700
        // degrees per second or more; one slower frame resets the timer and stops them.
        if (Mathf.Abs(rb.angularVelocity) >= SwooshVelocity)
        {
            swooshTimer += Time.deltaTime;
            if (swooshTimer >= TimeToSwoosh && !SwoofParticles.isPlaying)
            {
                SwoofParticles.Play();
            }
        }
        else
        {
            swooshTimer = 0f;
            SwoofParticles.Stop();
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Blade")
            || collision.gameObject.CompareTag("PlayerBlade")
            || collision.gameObject.CompareTag("HardThing")
            || collision.gameObject.CompareTag("PlayerHandle"))
        {
            // Either a fast spin or fast linear motion is enough; slower contacts produce no
            // effect.
            if (Mathf.Abs(rb.angularVelocity) >= MaxAngularVelocity || rb.velocity.magnitude >= MaxVelocity)
            {
                if (collision.contacts.Length > 0)
                {
                    var ct = collision.contacts[0];
                    Sparks.transform.position = ct.point;
                }

                // Without contacts the sparks keep their previous position, and each hit adds a
                // random turn to their current rotation.
                Sparks.transform.Rotate(Vector3.forward, Random.Range(0f, 360f));
                Sparks.Play();

                if (SpriteSparks != null)
                {
                    SpriteSparks.Play(true);
                }

                if (hitSound != null)
                {
                    hitSound.PlayRandomSound();
                }

                // The head is looked up on the struck collider's object and its children.
                if (collision.collider.gameObject.GetComponentInChildren<HeadController>() is { } head)
                {
                    if (ThrowAttack)
                    {
                        // Throw hits use the damage from settings plus the combo bonus, whatever
                        // BladeDamage is.
                        head.GetAHit(SettingsManager.GetFloatValue(SettingType.SwypeThrowBladeDamage) + Combo.AdditionalBladeDamage(), false);
                        Combo.AddCombo();
                    }

                    else if (BladeDamage > 0)
                    {
                        // Outside throws only a positive BladeDamage hurts the head, so a zero
                        // value gives effects only.
                        head.GetAHit(BladeDamage, false);
                        if(Combo != null) Combo.AddCombo();    
                    }
                }
            }
        }
    }
}
