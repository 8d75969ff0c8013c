/*
 * Tracks a sword's health from hits reported by its head and turns the sword into flying debris on
 * death. Start subscribes HeadHit to the head's hit event; each hit lowers health, updates the
 * fill image and calls Die at zero. Die runs once per life: it hides a player sword but destroys
 * an enemy's, spawns the head, blade, extra pieces and blood, starts slow motion and raises
 * SwordDied. For a player, ResetHealth revives the sword and restores its skills; immortality is
 * kept on the head with a DOTween timer.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(BaseSwordManipulator))]
public class SwordHealth : MonoBehaviour 
{
	public float MaxHealth = 100;
	
	public float DestroyDelay = 3f;

	public bool IsPlayer = false;
	
	public float CurrentHealth
	{
		get;
		private set;
	}
	
	public HeadController Head;
	public SpriteBar HealthBar;
	public Image HealthImage;
	BaseSwordManipulator manipulator;

	[Header("Die pieces")]
	public GameObject DeadHeadPrefab;
	public Vector3 DeadHeadOffset;
	public GameObject DeadBladePrefab;
	public Vector3 DeadBladeOffset;
	public GameObject BloodParticlesPrefab;
	public Vector3 BloodParticlesOffset;
	public DeadPrefab[] OtherThingsPrefabs;
	private Tween ImmortalTimer;
	private bool died;

	void Start()
	{
		manipulator = GetComponent<BaseSwordManipulator>();
		// Update reads the player's maximum from its setting, so the first fill uses it too.
		Update();
		ResetHealth();
		Head.HeadControllerHit += HeadHit;
	}

	void Update()
	{
		if (IsPlayer)
        {
			MaxHealth = SettingsManager.GetFloatValue(SettingType.PlayerHealth);
		}
	}

	public void ResetHealth(bool partly = false)
    {
		died = false;
		// A partial reset restores half, e.g. 50 of a maximum of 100.
		CurrentHealth = partly ? (MaxHealth / 2) : MaxHealth;
		UpdateVisuals();

		if (IsPlayer)
		{
			// Die only deactivates a player's parts, so reactivating them revives the same sword.
			manipulator.Blade.gameObject.SetActive(true);
			manipulator.Handle.gameObject.SetActive(true);
			manipulator.Handle.GetComponent<SwordController>().ResetSkills();
			Head.SpriteBlood.Stop();
			manipulator.Blade.GetComponentInChildren<ImageAnimator>().Stop();
		}
    }

	public void HeadHit(HeadController head, float damage)
	{
		CurrentHealth -= damage;
		// Clamping keeps the fill at zero or above; the died flag in Die ignores hits that land
		// after death.
		if (CurrentHealth < 0)
        {
			CurrentHealth = 0;
        }
		UpdateVisuals();
		
		if (CurrentHealth <= 0) 
			Die();
	}

	void UpdateVisuals()
	{
		if (HealthImage != null)
		{
			// The fill is the health fraction, e.g. 30 of 100 gives 0.3.
			HealthImage.fillAmount = CurrentHealth / MaxHealth;
		}
	}

	// Sword dies 
	private void Die()
	{
        if (died)
        {
			return;
        }

        died = true;
		// Velocities are read before the parts are hidden or destroyed, so the debris can inherit
		// them.
		Transform bladePos = manipulator.Blade.transform;
		Vector2 bladeVelocity = manipulator.Blade.velocity;
		float bladeAnglurVelocity = manipulator.Blade.angularVelocity;

		Vector2 handleVelocity = manipulator.Handle.velocity;
		float handleAngularVelocity = manipulator.Handle.angularVelocity;

		if (HealthBar != null)
		{
			Destroy(HealthBar);
		}

		EnemyMarkerConnector markerConnector = manipulator.GetComponentInChildren<EnemyMarkerConnector>();
        if (markerConnector != null)
        {
			Destroy(markerConnector.Marker);
		}
		if (!IsPlayer)
		{
			Destroy(manipulator.Blade.gameObject);
			Destroy(manipulator.Handle.gameObject);
		}
        else
        {
			manipulator.Blade.gameObject.SetActive(false);
			manipulator.Handle.gameObject.SetActive(false);
		}

		Rigidbody2D deadHeadCtrl = GameObject.Instantiate(DeadHeadPrefab, bladePos.position + DeadHeadOffset, bladePos.rotation).GetComponent<Rigidbody2D>();
		Rigidbody2D deadBladeCtrl = GameObject.Instantiate(DeadBladePrefab, bladePos.position + DeadBladeOffset, bladePos.rotation).GetComponent<Rigidbody2D>();
		float maxAngularForce = SettingsManager.GetFloatValue(SettingType.DeathExplosionMaximalAngularForce);
		// Head debris starts from the handle's motion and blade debris from the blade's, each plus
		// a unit-length random push scaled by DeathExplosionForce.
		deadHeadCtrl.velocity = handleVelocity + RandomVector() * SettingsManager.GetFloatValue(SettingType.DeathExplosionForce);
		deadHeadCtrl.angularVelocity = handleAngularVelocity + Random.Range(-maxAngularForce, maxAngularForce);
		deadBladeCtrl.velocity = bladeVelocity + RandomVector() * SettingsManager.GetFloatValue(SettingType.DeathExplosionForce);
		deadBladeCtrl.angularVelocity = bladeAnglurVelocity + Random.Range(-maxAngularForce, maxAngularForce);

		// Each extra piece takes the handle's or the blade's velocity and spin at random, with
		// about even odds.
		foreach (DeadPrefab item in OtherThingsPrefabs)
		{
			Rigidbody2D deadThing = GameObject.Instantiate(item.Prefab, bladePos.position + item.Offset, bladePos.rotation).GetComponent<Rigidbody2D>();
			deadThing.velocity = Random.value > 0.5f ? handleVelocity : bladeVelocity;
			deadThing.angularVelocity = Random.value > 0.5f ? handleAngularVelocity : bladeAnglurVelocity;
			deadThing.velocity += RandomVector() * SettingsManager.GetFloatValue(SettingType.DeathExplosionForce);
			deadThing.angularVelocity *= Random.Range(-maxAngularForce, maxAngularForce);
		}

		GameObject.Instantiate(BloodParticlesPrefab, bladePos.position + BloodParticlesOffset, bladePos.rotation);

		SlowMoManager.StartSlowMotion();
		if (manipulator.SwordDied != null)
		{
			manipulator.SwordDied(manipulator.Handle.transform);
		}

		// Enemies are removed after DestroyDelay seconds; a player's object stays for ResetHealth.
		if (!IsPlayer)
		{
			Destroy(gameObject, DestroyDelay);
		}
	}

	public Vector2 RandomVector()
	{
		// Normalizing a random point in the square gives a unit-length direction.
		return new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
	}
	
	/// <summary>
	/// A negative duration, the default, leaves the head immortal until MakeMortal; otherwise a
	/// delayed call clears the flag. If the head is already immortal, the old timer is killed first
	/// so it cannot end the new span early.
	/// </summary>
	public void MakeImmportalFor(float duration = -1)
	{
		if (Head.Immortal)
		{
			if (ImmortalTimer != null)
			{
				ImmortalTimer.Kill();
			}
		}
		Head.Immortal = true;
		if (duration < 0)
		{
			return;
		}
		
		ImmortalTimer = DOVirtual.DelayedCall(duration, ()=>
		{
			Head.Immortal = false;	
		});
	}

	public void MakeMortal()
	{
        if (ImmortalTimer != null)
        {
			ImmortalTimer.Kill();	
		}
		Head.Immortal = false;
	}

	[System.Serializable]
	public class DeadPrefab
    {
		public GameObject Prefab;
		public Vector3 Offset;
    }
    
}
