/*
 * Splits its object into left and right half prefabs when a Blade- or PlayerBlade-tagged body hits
 * it spinning fast enough. It then spawns break particles and destroys itself. Slower blades only
 * have their spin reversed.
 */
using UnityEngine;

public class SenoController : MonoBehaviour
{
    public GameObject LeftHalfPrefab;
    public GameObject RightHalfPrefab;
    public GameObject BreakParticlesPrefab;
    public float BreakAngularVelocity = 15f;

	private void Awake()
	{
	}

	void OnCollisionEnter2D(Collision2D collider)
    {
        if (collider.gameObject.CompareTag("Blade") || collider.gameObject.CompareTag("PlayerBlade"))
        {
            var blade = collider.gameObject.GetComponent<Rigidbody2D>();
            // The default threshold is 15 degrees per second, far lower than BreakableObject's
            // 500, so almost any spinning blade cuts this object.
            if (Mathf.Abs(blade.angularVelocity) < BreakAngularVelocity)
            {
                blade.angularVelocity *= -1f;
                return;
            }


            // The halves appear half a unit either side of the centre and keep the object's
            // rotation. Both get the collision's relative velocity and half the blade's spin, so
            // they fly off together.
            Rigidbody2D rigidbodyLeft = Instantiate(LeftHalfPrefab, transform.position + Vector3.left * 0.5f, transform.rotation).GetComponent<Rigidbody2D>();
            rigidbodyLeft.velocity = collider.relativeVelocity;
            rigidbodyLeft.angularVelocity = blade.angularVelocity / 2f;

            Rigidbody2D rigidbodyRight = Instantiate(RightHalfPrefab, transform.position + Vector3.right * 0.5f, transform.rotation).GetComponent<Rigidbody2D>();
            rigidbodyRight.velocity = collider.relativeVelocity;
            rigidbodyRight.angularVelocity = blade.angularVelocity / 2f;


            ParticleSystem particles = Instantiate(BreakParticlesPrefab, transform.position, Quaternion.identity).GetComponent<ParticleSystem>();
            Destroy(particles.gameObject, particles.main.duration);

            Destroy(gameObject);
        }
    }
}
