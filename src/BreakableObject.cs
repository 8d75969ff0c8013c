/*
 * Shatters its object when a PlayerBlade-tagged body hits it spinning fast enough, replacing it
 * with the configured piece prefabs and an optional particle burst. Slower hits break nothing and
 * only reverse the blade's spin. Each piece starts with the collision's relative velocity plus a
 * random unit push scaled by the DeathExplosionForce setting, and with a spin taken from the
 * blade's.
 */
using UnityEngine;
using System;

public class BreakableObject : MonoBehaviour
{
    [Serializable]
    public class PartsPrefab
    {
        public GameObject Prefab;
        public Vector3 Offset;
        public bool IsStatic;
    }

    public GameObject BreakParticlesPrefab;
    public PartsPrefab[] Pieces;
    public float BreakAngularVelocity = 500;
    
	void OnCollisionEnter2D (Collision2D collider) 
	{
		if (collider.gameObject.CompareTag ("PlayerBlade")) 
		{
            Rigidbody2D playerBodyPart = collider.gameObject.GetComponent<Rigidbody2D>();
			// This is the no-break case: with the default threshold of 500, a blade spinning at
			// 300 is sent back at -300.
			if (Mathf.Abs (playerBodyPart.angularVelocity) < BreakAngularVelocity) 
			{
                playerBodyPart.angularVelocity *= -1;
				return;
			}


			float angularForce = SettingsManager.GetFloatValue (SettingType.DeathExplosionMaximalAngularForce);
            foreach (PartsPrefab part in Pieces)
            {
                Rigidbody2D rigidbody = Instantiate(part.Prefab, transform.position + part.Offset, transform.rotation).GetComponent<Rigidbody2D>();
                rigidbody.velocity = collider.relativeVelocity + RandomVector() * SettingsManager.GetFloatValue(SettingType.DeathExplosionForce);
                // Half the blade's spin is multiplied by a random factor in ±angularForce, so each
                // piece may spin either way and faster or slower than the blade.
                rigidbody.angularVelocity = (playerBodyPart.angularVelocity / 2) * UnityEngine.Random.Range(-angularForce, angularForce);
            }

            if (BreakParticlesPrefab != null)
            {
                ParticleSystem particles = Instantiate(BreakParticlesPrefab, transform.position, Quaternion.identity).GetComponent<ParticleSystem>();
                // The particle object is removed once one main duration of the system has passed.
                Destroy(particles.gameObject, particles.main.duration);
            }

            Destroy(gameObject);
		}
	}

    public Vector2 RandomVector()
    {
       // Normalizing the random square sample gives a unit direction, so DeathExplosionForce alone
       // sets how hard pieces are pushed.
       return new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
    } 
}
