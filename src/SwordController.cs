/*
 * Moves and powers the player's sword. Each physics step, FixedUpdate reloads physics, damage and
 * control values from settings, then, unless stunned, pulls the handle or the blade toward the
 * joystick target according to the controls type. ThrowBlade and Stab start coroutines that run
 * the attack for a set time and then a cooldown that fills the matching reload button. IsThrowing
 * and IsStabbing block a second start until that cooldown ends, and ResetSkills stops both at
 * once.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class SwordController : MonoBehaviour 
{
	public Rigidbody2D Blade;
	public float JoypadSpeed = 10;
	public float RangeSquare = 1;
	public Transform JoystickTarget;
	public float ThrowForce = 3;
	public float ThrowDuration = 1f;
	public bool IsThrowing
	{
		get;
		private set;
	}

	public bool IsStabbing
	{
		get;
		private set;
	}

	public WavesManager WaveManager;
	public SwordHealth Health;
	public StunController StunController;
	public HeadController Head;
	
	public ComboController Combo;
	
	public GameObject StabBlade;
	public ReloadingButton stabButton;
	public ReloadingButton throwButton;
	
	Rigidbody2D rg;
	
	private Color COL_TransWhite = new Color(1f, 1f, 1f, 0f);
	private Color COL_SemiTrans = new Color(1f, 1f, 1f, 0.6f);

	void Awake () 
	{
		rg = GetComponent<Rigidbody2D>();
	}
	
	void FixedUpdate () 
	{
		// Returning before the reload leaves every value frozen while the game is stopped.
		if (MainGameManager.State == MainGameManager.GameState.Stop)
		{
			return;
		}
		JoypadSpeed = SettingsManager.GetFloatValue(SettingType.PlayerSpeed);
		RangeSquare = SettingsManager.GetFloatValue(SettingType.TargetThreshold);

		rg.mass = SettingsManager.GetFloatValue(SettingType.HandleMass);
		rg.angularDrag = SettingsManager.GetFloatValue(SettingType.HandleAngularDrag);
		rg.drag = SettingsManager.GetFloatValue(SettingType.HandleLinearDrag);

		Blade.mass = SettingsManager.GetFloatValue(SettingType.BladeMass);
		Blade.angularDrag = SettingsManager.GetFloatValue(SettingType.HandleAngularDrag);
		Blade.drag = SettingsManager.GetFloatValue(SettingType.BladeLinearDrag);
		if (WaveManager.InfiniteMode)
		{
			// Base damage for the mode plus the combo bonus is pushed to the blade each step, so a
			// new combo hit raises damage from the next step on.
			Blade.GetComponent<BladeController>().Damage = SettingsManager.GetFloatValue(SettingType.InfiniteDamage) + Combo.AdditionalHeadDamage();
			Blade.GetComponent<BladeController>().BladeDamage = SettingsManager.GetFloatValue(SettingType.InfiniteBladeDamage) + Combo.AdditionalBladeDamage();
		}
		else
		{
			Blade.GetComponent<BladeController>().Damage = SettingsManager.GetFloatValue(SettingType.PlayerDamage) + Combo.AdditionalHeadDamage();
			Blade.GetComponent<BladeController>().BladeDamage = SettingsManager.GetFloatValue(SettingType.PlayerBladeDamage) + Combo.AdditionalBladeDamage();
		}

		ThrowForce = SettingsManager.GetFloatValue(SettingType.SwypeForce);
		ThrowDuration = SettingsManager.GetFloatValue(SettingType.SwypeDuration);

		ControlsType controlsType = (ControlsType) SettingsManager.GetIntValue(SettingType.ControlsType);

		// Settings are still reloaded while stunned; only steering is skipped, so the sword keeps
		// moving under physics but ignores the joystick.
		if (StunController.IsStunned)
		{
			return;
		}
		
		// Any other controls type leaves the sword unsteered here.
		if (controlsType == ControlsType.HandleFollow)
		{
			DragSwordWithJoypad(rg);
		}
		else if (controlsType == ControlsType.BladeFollow)
		{
			DragSwordWithJoypad(Blade);
		}
	}
	
	/// <summary>
	/// Pulls the chosen body toward the joystick target while dragging and fades the target marker
	/// in or out. The force grows by accelMult when the body's up axis points more than the
	/// threshold angle away from the target. Spin is damped when the body is nearly aligned with
	/// the target and scaled when it is far off. When the joystick is released, gravity scale on
	/// both bodies drains to zero over GravityReturnDuration seconds.
	/// </summary>
	private void DragSwordWithJoypad(Rigidbody2D handle)
	{
		if (DoubleJoystickController.IsDragging)
		{
			// Lerping by 5 times fixedDeltaTime eases the marker toward 0.6 alpha; with a 0.02
			// step each call closes 10 percent of the gap.
			GetTargetImage().color = Color.Lerp(GetTargetImage().color, COL_SemiTrans, 5f * Time.fixedDeltaTime);
			
			// Moving sword
			float distanceSqr = (handle.transform.position - JoystickTarget.position).sqrMagnitude;

			// Too close
			if (distanceSqr < RangeSquare)
				return;
			// RangeSquare is compared with a squared distance, so a value of 4 stops pulling
			// within 2 units; beyond it the pull points straight at the target.
			Vector3 direction = JoystickTarget.position - handle.transform.position;

			Vector3 normalizedDirection = Vector3.Normalize(direction);

			float multiplier = 1f;
			// alpha is unsigned: 0 when the body's up axis points at the target and 180 when it
			// points away.
			float alpha = Vector3.Angle(handle.transform.up, normalizedDirection);
			var alphaAccelerateThreshold = SettingsManager.GetFloatValue(SettingType.InertiaCompAccelerateAngleThreshold);
			var alphaSlowDownThreshold = SettingsManager.GetFloatValue(SettingType.InertiaCompSlowdownAngleThreshold);
			var accelMult = SettingsManager.GetFloatValue(SettingType.InertiaCompAccelerateMultiplier);
			var breakRotationMult = SettingsManager.GetFloatValue(SettingType.InertiaCompBreakRotationMultiplier);
			var accelRotationMult = SettingsManager.GetFloatValue(SettingType.InertiaCompAccelerateRotationMultiplier);
			
			
			if (Mathf.Abs(alpha) > alphaAccelerateThreshold)
			{
				multiplier = accelMult;
			}

			handle.AddForce(normalizedDirection * JoypadSpeed * DoubleJoystickController.Force * multiplier);
			
			// Rotation velocity break out
			if (Mathf.Abs(alpha) < alphaSlowDownThreshold && (Mathf.Abs(handle.angularVelocity) >= SettingsManager.GetFloatValue(SettingType.InertiaCompBreakMinimalTurnonForce))) // Slowdown
			{
				handle.angularVelocity *= breakRotationMult;
			}
			if (Mathf.Abs(alpha) > alphaAccelerateThreshold)
			{
				handle.angularVelocity *= accelRotationMult;
			}
			// While dragging, both bodies get full gravity back, and the release branch then
			// drains it.
			rg.gravityScale = 1f;
			Blade.gravityScale = 1f;
		}
		else
		{
			GetTargetImage().color = Color.Lerp(GetTargetImage().color, COL_TransWhite, 5f * Time.fixedDeltaTime);

			var grav = handle.gravityScale;
			if (grav <= 0)
			{
				return;
			}
			// The drain is one unit per GravityReturnDuration seconds, e.g. 0.5 s removes 0.04 per
			// 0.02 s step, so full gravity is gone after 25 steps.
			grav -= 1 / SettingsManager.GetFloatValue(SettingType.GravityReturnDuration) * Time.fixedDeltaTime;
			if (grav <= 0)
			{
				grav = 0f;
			}
			
			rg.gravityScale = grav;
			Blade.gravityScale = grav;
		}
	}

	SpriteRenderer GetTargetImage()
	{
		return JoystickTarget.GetComponent<SpriteRenderer>();
	}

	public void ResetSkills()
	{
		// A throw or stab still running ends here, so a new one does not run beside it.
		StopAllCoroutines();
		StabBlade.SetActive(false);
		IsThrowing = false;
		Blade.GetComponent<BladeController>().ThrowAttack = false;
		throwButton.SetStatus(1f);
		IsStabbing = false;
		stabButton.SetStatus(1f);
	}

	public void ThrowBlade(Vector3 direction)
	{
		if (StunController.IsStunned || IsThrowing)
		{
			return;
		}
		IsThrowing = true;
		StartCoroutine(Throw(direction));
	}

	/// <summary>
	/// The target point is turned into a direction from the handle. For ThrowDuration seconds each
	/// physics step adds torque and a push along that direction, with the spin side chosen from the
	/// angle. Then the cooldown loop fills the throw button from 0 to 1.
	/// </summary>
	IEnumerator Throw(Vector3 direction)
	{
		Blade.GetComponent<BladeController>().ThrowAttack = true;
		Head.SetEmotion(EmotionsController.Emotion.Attacking, 1f);
		float throwTimer = 0;
		direction -= rg.transform.position;
		// Adding 90 measures the angle from the up axis, and the wrap keeps it within -180 to 180.
		// E.g. a target straight right gives 0 + 90 = 90, and a target down-left gives -135 + 90 =
		// -45.
		float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 90;
		if (angle > 180f)
		{
			angle -= 360f;
		}
		Vector3 rotateDir = direction.normalized;
		Health.MakeImmportalFor(SettingsManager.GetFloatValue(SettingType.SwypeImmortalDuration));
		// The sign of the angle picks the spin side and SwypeInvertDirection flips it; an angle of
		// 0 counts as counter-clockwise either way.
		bool counterClockwise = SettingsManager.GetBoolValue(SettingType.SwypeInvertDirection) ? angle >= 0 : angle <= 0f;
		while (throwTimer < ThrowDuration)
		{
			if (counterClockwise)
			{
				Blade.AddTorque(-ThrowForce);
			}
			else
			{
				Blade.AddTorque(ThrowForce);
			}
			Blade.AddForce(SettingsManager.GetFloatValue(SettingType.SwypeThrowForce) * rotateDir);
			throwTimer += Time.fixedDeltaTime;
			throwButton.SetStatus(0f);
			yield return new WaitForFixedUpdate();
		}
		
		// Cooldown
		throwTimer = 0;
		// The cooldown setting is read on every step, so a change during the cooldown takes
		// effect, and a zero cooldown skips the loop.
		while (throwTimer < SettingsManager.GetFloatValue(SettingType.SwypeCooldown))
		{
			throwTimer += Time.fixedDeltaTime;
			throwButton.SetStatus(throwTimer / SettingsManager.GetFloatValue(SettingType.SwypeCooldown));
			yield return new WaitForFixedUpdate();
		}
		IsThrowing = false;
		Blade.GetComponent<BladeController>().ThrowAttack = false;
		throwButton.SetStatus(1f);
	}

	public void Stab()
	{
		if (StunController.IsStunned || IsStabbing)
		{
			return;
		}
		IsStabbing = true;
		StartCoroutine(StabRoutine());
	}
	/// <summary>
	/// Resets the stab blade to the sword's origin and shows it for StabDuration while pushing the
	/// blade; the sword is immortal for the same span.
	/// </summary>
	IEnumerator StabRoutine()
	{
		float stabTimer = 0;
		StabBlade.transform.localPosition = Vector3.zero;
		StabBlade.transform.localRotation = Quaternion.identity;
		StabBlade.SetActive(true);
		Head.SetEmotion(EmotionsController.Emotion.Attacking, 1f);
		// The direction is taken once at the start, so the push keeps its first heading even if
		// the blade turns.
		Vector3 direction = Blade.transform.up * SettingsManager.GetFloatValue(SettingType.StabForce);
		Health.MakeImmportalFor(SettingsManager.GetFloatValue(SettingType.StabDuration));
		while (stabTimer < SettingsManager.GetFloatValue(SettingType.StabDuration))
		{
			Blade.AddForce(direction, ForceMode2D.Force);
			stabButton.SetStatus(0f);
			stabTimer += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
		
		// Cooldown
		stabTimer = 0;
		// Hiding the stab blade before the cooldown limits its damage to the push itself.
		StabBlade.SetActive(false);
		while (stabTimer < SettingsManager.GetFloatValue(SettingType.StabCooldown))
		{
			stabTimer += Time.fixedDeltaTime;
			stabButton.SetStatus(stabTimer / SettingsManager.GetFloatValue(SettingType.StabCooldown));
			yield return new WaitForFixedUpdate();
		}
		IsStabbing = false;
		stabButton.SetStatus(1f);
	}
}
