/*
 * Lets the player resize and reposition the joypad and the two action buttons. The size percentage
 * and world positions persist in PlayerPrefs. LoadSettings reads them into fields, UpdateUI
 * applies the fields to the RectTransforms, and UpdateSize copies positions back after
 * UIMoveSettingsController moves them. While the panel is open, game time and slow motion are
 * paused, and Close restores the time scale saved on open.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISizeSettingsController : MonoBehaviour
{
    public RectTransform Joypad; 
    public RectTransform StabButton; 
    public RectTransform ThrowButton;
    public Slider SizeSlider;

    public float BaseJoystickSize = 300;
    public float BaseButtonsSize = 250;
    /// <summary>
    /// Scale factor for both sizes: 1 gives 300 and 250, and 0.8 gives 240 and 200.
    /// </summary>
    private float currentPercent;
    private float timeScaleOnOpen;

    private static string SizeSettingKey = "UI_SETTINGS_SIZE";
    
    private static string JoypadPositionX = "UI_SETTINGS_Joypad_x";
    private static string JoypadPositionY = "UI_SETTINGS_Joypad_y";
    private static string StabPositionX = "UI_SETTINGS_Stab_x";
    private static string StabPositionY = "UI_SETTINGS_Stab_y";
    private static string ThrowPositionX = "UI_SETTINGS_Throw_x";
    private static string ThrowPositionY = "UI_SETTINGS_Throw_y";

    /// <summary>
    /// World positions, as read from and written to position, not anchored positions.
    /// </summary>
    private Vector3 JoypadPosition;
    private Vector3 StabPosition;
    private Vector3 ThrowPosition;

    private void Start()
    {
        LoadSettings();
        
        // PlayerPrefs returns 0 for missing keys, so without defaults the first run would get size
        // 0 and every element at the origin.
        if (!PlayerPrefs.HasKey(SizeSettingKey))
        {
            SetDefaults();
            Save();
        }
        UpdateUI();
        
        // Starts with move mode off, then hides the panel; OnEnable turns move mode back on each
        // time the panel opens. A panel that starts active has frozen the game in OnEnable, which
        // is undone here as in Close.
        Time.timeScale = timeScaleOnOpen;
        SlowMoManager.ResumeSlowMotionIfNeeded();
        UIMoveSettingsController.SetEnable(false, UpdateSize);
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        SlowMoManager.PauseSlowMotion();
        // Saved so that closing returns to whatever scale was running, for example a slowed one,
        // rather than to 1.
        timeScaleOnOpen = Time.timeScale;
        Time.timeScale = 0;
        LoadSettings();
        SizeSlider.value = currentPercent;
        UIMoveSettingsController.SetEnable(true, UpdateSize);
    }

    private void LoadSettings()
    {
        currentPercent = PlayerPrefs.GetFloat(SizeSettingKey);
        JoypadPosition = new Vector3(PlayerPrefs.GetFloat(JoypadPositionX), PlayerPrefs.GetFloat(JoypadPositionY));
        StabPosition = new Vector3(PlayerPrefs.GetFloat(StabPositionX), PlayerPrefs.GetFloat(StabPositionY));
        ThrowPosition = new Vector3(PlayerPrefs.GetFloat(ThrowPositionX), PlayerPrefs.GetFloat(ThrowPositionY));
    }

    public void Save()
    {
        PlayerPrefs.SetFloat(SizeSettingKey, currentPercent);
        PlayerPrefs.SetFloat(JoypadPositionX, JoypadPosition.x);
        PlayerPrefs.SetFloat(JoypadPositionY, JoypadPosition.y);
        PlayerPrefs.SetFloat(StabPositionX, StabPosition.x);
        PlayerPrefs.SetFloat(StabPositionY, StabPosition.y);
        PlayerPrefs.SetFloat(ThrowPositionX, ThrowPosition.x);
        PlayerPrefs.SetFloat(ThrowPositionY, ThrowPosition.y);
        PlayerPrefs.Save();
    }

    public void SaveSettings()
    {
        Save();
        Close();
    }

    public void SetDefaults()
    {
        currentPercent = 1;
        SizeSlider.value = currentPercent;
        // Defaults are given as anchored offsets and then read back as world positions, so the
        // fields stay in world space.
        Joypad.anchoredPosition = new Vector2(0,200);
        StabButton.anchoredPosition = new Vector2(0,80);
        ThrowButton.anchoredPosition = new Vector2(0,80);
        JoypadPosition = Joypad.position;
        StabPosition = StabButton.position;
        ThrowPosition =ThrowButton.position;
        
        UpdateUI();
    }

    public void Close()
    {
        Time.timeScale = timeScaleOnOpen;
        SlowMoManager.ResumeSlowMotionIfNeeded();
        UIMoveSettingsController.SetEnable(false, UpdateSize);
        gameObject.SetActive(false);
    }

    public void ChangeRelatives(float percent)
    {
        // Applied at once but kept only in memory until Save runs.
        currentPercent = percent;
        UpdateUI();
    }

    public void UpdateSize()
    {
        // Copies positions only; sizes follow currentPercent.
        JoypadPosition = Joypad.position;
        StabPosition = StabButton.position;
        ThrowPosition = ThrowButton.position;
    }
    
    private void UpdateUI()
    {
        var joyPadSize = BaseJoystickSize * currentPercent;
        var buttonsSize = BaseButtonsSize * currentPercent;
        Joypad.sizeDelta = new Vector2(joyPadSize, joyPadSize);
        StabButton.sizeDelta = new Vector2(buttonsSize, buttonsSize);
        ThrowButton.sizeDelta = new Vector2(buttonsSize, buttonsSize);
        // Positions are set after the sizes, from the stored fields.
        Joypad.position = JoypadPosition;
        StabButton.position = StabPosition;
        ThrowButton.position = ThrowPosition;
    }
}
