/*
 * Keeps the sound-effects on/off choice in PlayerPrefs and applies it to the mixer parameter
 * efx_vol: 0 when on, -80 when off. Awake loads the choice and Start applies it.
 */
using UnityEngine;
using UnityEngine.Audio;


public class ApplicationSettingsManager : MonoBehaviour
{
    public AudioMixer soundsMixer;

    private string SettingsEfxOnKey = "SETTINGS_EFX_ON";

    public bool EfxVol { get; private set; }

    private void Awake()
    {
        // Stored as 1 or 0; above 0.5 counts as on, and a missing key means on.
        if (PlayerPrefs.HasKey(SettingsEfxOnKey))
            EfxVol = PlayerPrefs.GetFloat(SettingsEfxOnKey) > 0.5f;
        else
            EfxVol = true;
    }

    private void Start()
    {
        UpdateSoundState();
    }

    #region PUBLIC

    public void ChangeSoundsState()
    {
        EfxVol = !EfxVol;
        PlayerPrefs.SetFloat(SettingsEfxOnKey, EfxVol ? 1f : 0f);
        UpdateSoundState();
    }

    #endregion

    #region PRIVATE

    private void UpdateSoundState()
    {
        if (EfxVol)
        {
            soundsMixer.SetFloat("efx_vol", 0);
        }
        else
        {
            soundsMixer.SetFloat("efx_vol", -80);
        }
    }
    #endregion
}
