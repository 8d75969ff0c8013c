/*
 * Shows a slider's value as text and passes it to the creator as this enemy type's count, stepping
 * the slider back by one when the creator refuses.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyPanel : MonoBehaviour
{
    public EnemyTypes Type;
    public WaveCreator Creator;

    [Header("UI")]
    public Text ValueText;
    public Slider slider;

    public void SetSliderValue(float value)
    {
        if (Creator == null)
        {
            return;
        }

        ValueText.text = string.Empty + value;

        // The cast truncates, so 2.7 becomes 2.
        if (!Creator.SetEnemies(Type, (int)value))
        {
            slider.value = value - 1;
        }
    }
}
