/*
 * Runs a spell projectile. Shoot stores its direction, speed, damage, stun time and explosion
 * values and starts it moving, and FixedUpdate moves it. The first trigger it does not pass
 * through lets it act on the player and then calls Blow. Blow stops the spell, spawns the
 * explosion prefab, applies the explosion and destroys the spell half a second later.
 */
using UnityEngine;

public class SpellController : MonoBehaviour
{
    public GameObject SpellExplosionPrefab;

    public EmotionsController shooterEmotion;

    private CircleCollider2D collider;

    private Vector3 spellDirection = Vector3.zero;
    private float spellSpeed;
    private float spellDamage;
    private float spellStunDuration;
    private float explodeForce;
    private float explodeSize;

    private bool isGoing = false;

    private void Awake()
    {
        collider = GetComponent<CircleCollider2D>();
    }

    /// <summary>
    /// Inside this method the parameter named collider hides the field of the same name.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("EnemyHandle")
            || collider.gameObject.CompareTag("HardThing")
            || collider.gameObject.CompareTag("EnemyHead")
            )
        {
            // Enemy handles, hard things and enemy heads are passed through without an explosion.
            return;
        }

        if (collider.gameObject.CompareTag("PlayerHead"))
        {
            var playerHead = collider.gameObject.GetComponent<HeadController>();
            if (playerHead != null)
            {
                playerHead.GetAHit(spellDamage, true);
            }

            if (shooterEmotion != null)
            {
                shooterEmotion.ShowEmotion(EmotionsController.Emotion.Happy, 3f);
            }
        }

        if (collider.gameObject.CompareTag("PlayerBlade"))
        {
            var playerStun = collider.gameObject.GetComponentInParent<StunController>();
            if (playerStun != null)
            {
                // When the player's blade is already stunned, the spell damages a head found under
                // the blade object instead of stunning again.
                if (playerStun.IsStunned)
                {
                    var playerHead = collider.gameObject.GetComponentInChildren<HeadController>();
                    if (playerHead != null)
                    {
                        playerHead.GetAHit(spellDamage, true);
                    }
                }
                else
                {
                    playerStun.Stun(spellStunDuration);
                }
            }

            if (shooterEmotion != null)
            {
                shooterEmotion.ShowEmotion(EmotionsController.Emotion.Happy, 3f);
            }
        }

        // Every trigger not filtered out above explodes the spell, including objects with none of
        // these tags.
        Blow();
    }

    private void FixedUpdate()
    {
        if (isGoing)
        {
            // The direction is not normalized, so its length multiplies the speed.
            transform.position += spellDirection * spellSpeed * Time.fixedDeltaTime;
        }
    }

    private void Blow()
    {
        // The collider is disabled first, so no more triggers reach the spell during the half
        // second before it is destroyed.
        collider.enabled = false;
        isGoing = false;
        var explosion =
            Instantiate(SpellExplosionPrefab, transform.position, Quaternion.identity).GetComponent<ExplosionController>();
        explosion.Explode(explodeSize, explodeForce);
        Destroy(gameObject, 0.5f);
    }

    public void Shoot(Vector3 direction, float speed, float damage, float stunDuration, float expForce, float expSize)
    {
        spellDirection = direction;
        spellSpeed = speed;
        spellDamage = damage;
        spellStunDuration = stunDuration;
        explodeForce = expForce;
        explodeSize = expSize;

        // Until Shoot is called the spell stays still, and its damage, stun and explosion values
        // are zero.
        isGoing = true;
    }
}
