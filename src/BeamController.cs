using UnityEngine;

/// <summary>
/// The King Angel's laser: a head in the beam takes Damage per second for as long as it stays in
/// it (the boss sweeps the beam after the player and keeps it on until the player is above it).
/// The boss sets Damage every frame. Enemy heads are skipped, so the boss never burns its own side.
/// </summary>
public class BeamController : MonoBehaviour
{
    public float Damage;

    private void OnTriggerEnter2D(Collider2D collider)
    {
        Burn(collider);
    }

    private void OnTriggerStay2D(Collider2D collider)
    {
        Burn(collider);
    }

    private void Burn(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("EnemyHead"))
        {
            return;
        }

        HeadController head = collider.gameObject.GetComponent<HeadController>();
        if (head != null)
        {
            head.GetAHit(Damage * Time.fixedDeltaTime, true);
        }
    }
}
