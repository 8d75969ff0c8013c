using UnityEngine;

/// <summary>
/// The King Angel's laser: a head that enters the beam takes its Damage, which the boss sets every
/// frame. Enemy heads are skipped, so the boss never burns its own side.
/// </summary>
public class BeamController : MonoBehaviour
{
    public float Damage;

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("EnemyHead"))
        {
            return;
        }

        HeadController head = collider.gameObject.GetComponent<HeadController>();
        if (head != null)
        {
            head.GetAHit(Damage, true);
        }
    }
}
