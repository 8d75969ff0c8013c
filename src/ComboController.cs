/*
 * Counts consecutive hits and drives the combo display. Each AddCombo raises the counter; from the
 * second hit on it shows a random sprite and a label, and at exactly 5, 10, 15, 20 and 25 it plays
 * edge effects. ResetCombo zeroes the counter, stops both fire particle systems and blanks the
 * display. Other components read the same counter as a damage bonus, so a reset also removes the
 * bonus.
 */
using UnityEngine;
using Core.Localization;
using UnityEngine.UI;

public class ComboController : MonoBehaviour
{
    /// <summary>
    /// Hits since the last reset; it is the base of both damage bonuses below.
    /// </summary>
    [SerializeField]
    private int ComboMeter;
    public Sprite[] ComboSprites;
    public Image ComboImage;
    public Text ComboText;
    public ParticleSystem FirstComboFire;
    public ParticleSystem MaximalComboFire;
    public Image ComboEdgeEffect;
    [Header("Combo sprites")]
    public Sprite ComboSprite5;
    public Sprite ComboSprite10;
    public Sprite ComboSprite15;
    public Sprite ComboSprite20;
    public Sprite ComboSprite25;

    public void ResetCombo()
    {
        ComboMeter = 0;
        if (FirstComboFire.isPlaying)
            FirstComboFire.Stop();
        if (MaximalComboFire.isPlaying)
            MaximalComboFire.Stop();
        ComboImage.color = Color.clear;
        ComboText.text = string.Empty;
    }

    public void AddCombo()
    {
        ComboMeter++;
        // The first hit shows nothing, the second shows the localized combo label, and from the
        // third on the label is a count, e.g. the fourth hit reads x4.
        if (ComboMeter > 1)
        {
            if (ComboMeter > 2)
            {
                ComboText.text = "x" + ComboMeter;
            }
            else
            {
                ComboText.text = LocalizationManager.Instance.GetLocalizedText("combo_text");
            }
            ComboImage.color = Color.white;
            // Random.Range with ints excludes the upper bound, so the whole length draws every
            // ComboSprites entry; the array needs at least one sprite.
            ComboImage.sprite = ComboSprites[Random.Range(0, ComboSprites.Length)];
            // Milestones match exact values, so each effect fires once per run of hits; the step
            // at 10 starts the second fire without stopping the first.
            if (ComboMeter == 5)
            {
                FirstComboFire.Play();
                ComboEdgeEffect.sprite = ComboSprite5;
                ComboEdgeEffect.GetComponent<Animator>().SetTrigger("Stun");
            }
            else if (ComboMeter == 10)
            {
                MaximalComboFire.Play();
                ComboEdgeEffect.sprite = ComboSprite10;
                ComboEdgeEffect.GetComponent<Animator>().SetTrigger("Stun");
            }
            else if (ComboMeter == 15)
            {
                ComboEdgeEffect.sprite = ComboSprite15;
                ComboEdgeEffect.GetComponent<Animator>().SetTrigger("Stun");
            }
            else if (ComboMeter == 20)
            {
                ComboEdgeEffect.sprite = ComboSprite20;
                ComboEdgeEffect.GetComponent<Animator>().SetTrigger("Stun");
            }
            else if (ComboMeter == 25)
            {
                ComboEdgeEffect.sprite = ComboSprite25;
                ComboEdgeEffect.GetComponent<Animator>().SetTrigger("Stun");
            }
            ComboImage.GetComponent<Animator>().SetTrigger("shake");
        }
    }

    public float AdditionalBladeDamage()
    {
        // The blade bonus equals the hit count, e.g. 4 hits add 4.
        return ComboMeter;
    }

    public float AdditionalHeadDamage()
    {
        // The head bonus is three per hit, e.g. 4 hits add 12.
        return ComboMeter * 3;
    }
}
