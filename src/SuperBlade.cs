/*
 * Applies the hits of an enemy's super blade. Enemy handles, enemy heads and hard things are
 * ignored. A player head takes damage; a player blade damages any head among its children and
 * stuns its owner. Each of these player hits makes the shooter look happy for three seconds.
 */
using UnityEngine;

public class SuperBlade : MonoBehaviour
{
    public float Damage;
    public float StunDuration;
    public EmotionsController shooterEmotion;

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("EnemyHandle") ||
            collider.gameObject.CompareTag("HardThing") ||
            collider.gameObject.CompareTag("EnemyHead"))
        {
            return;
        }
        
        if (collider.gameObject.CompareTag("PlayerHead"))
        {
            HeadController head = collider.gameObject.GetComponent<HeadController>();
            
            if (head != null)
            {
                head.GetAHit(Damage, true);
            }
            
            // The happy expression shows even when no HeadController was found on the head.
            if (shooterEmotion != null)
            {
                shooterEmotion.ShowEmotion(EmotionsController.Emotion.Happy, 3);
            }
        }
        
        if (collider.gameObject.CompareTag("PlayerBlade"))
        {
            // The stun controller is searched on the blade and its ancestors, while the head is
            // searched among the blade's own children.
            StunController player = collider.gameObject.GetComponentInParent<StunController>();
            
            if (player != null)
            {
                HeadController head = collider.gameObject.GetComponentInChildren<HeadController>();
                if (head != null)
                {
                    head.GetAHit(Damage, true);
                }
                player.Stun(StunDuration);
            }
            
            if (shooterEmotion != null)
            {
                shooterEmotion.ShowEmotion(EmotionsController.Emotion.Happy, 3);
            }
        }
    }
}
