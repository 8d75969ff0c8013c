/*
 * Makes an arrow stick into what it hits. Fire gives it one impulse. On a collision with anything
 * except a blade or a hard thing, it parents itself to that object, turns its collider off and
 * becomes static. It also makes the shooter show a happy emotion when it hits the player's head.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ArrowController : MonoBehaviour
{
    private Rigidbody2D rg;
    private BoxCollider2D box;
    public bool stucked = true;

    public EmotionsController shooterEmotion;

    private void Awake()
    {
        rg = GetComponent<Rigidbody2D>();
        box = GetComponent<BoxCollider2D>();
    }

    public void Fire(Vector2 power)
    {
        rg.AddForce(power, ForceMode2D.Impulse);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.contacts.Length == 0)
        {
            return;
        }

        if (collision.collider.gameObject.CompareTag("Blade")
            || collision.collider.gameObject.CompareTag("PlayerBlade")
            || collision.collider.gameObject.CompareTag("HardThing"))
        {
            // Blades and hard things are left to the physics response, so the arrow keeps flying.
            return;
        }

        // World position is kept, so the arrow stays where it struck and then follows the object.
        transform.SetParent(collision.gameObject.transform, true);

        if (collision.collider.gameObject.GetComponent<HeadController>() != null)
        {
            // On a head the arrow snaps to the head's position, shifted by the box collider's
            // offset.
            transform.position = collision.collider.transform.position + new Vector3(box.offset.x, box.offset.y);
        }
        
        stucked = true;
        box.enabled = false;
        // A static body with its collider disabled no longer moves or collides.
        rg.bodyType = RigidbodyType2D.Static;

        if (collision.collider.gameObject.CompareTag("PlayerHead") && shooterEmotion != null)
        {
            shooterEmotion.ShowEmotion(EmotionsController.Emotion.Happy, 3f);
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        
    }
}
