using UnityEngine;

/// <summary>
/// An enemy's health bar in the world: the fill's width shows its sword's CurrentHealth /
/// MaxHealth, and the bar floats upright above Target. The bar hides when the component goes
/// (SwordHealth destroys it when the sword dies).
/// </summary>
public class SpriteBar : MonoBehaviour
{
    public SwordHealth Health;

    [Header("Bar sprites")]
    public SpriteRenderer Background;
    public SpriteRenderer Fill;

    [Header("Follow")]
    public Transform Target;
    public Vector3 Offset = new Vector3(0, 1, 0);

    private Vector3 fillScale;

    private void Awake()
    {
        fillScale = Fill.transform.localScale;
    }

    private void OnEnable()
    {
        SetVisible(true);
    }

    private void OnDisable()
    {
        SetVisible(false);
    }

    private void Update()
    {
        if (Target != null)
        {
            transform.position = Target.position + Offset;
            transform.rotation = Quaternion.identity;
        }

        float ratio = Health.MaxHealth > 0 ? Mathf.Clamp01(Health.CurrentHealth / Health.MaxHealth) : 0;
        Fill.transform.localScale = new Vector3(fillScale.x * ratio, fillScale.y, fillScale.z);
    }

    private void SetVisible(bool visible)
    {
        if (Background != null)
        {
            Background.enabled = visible;
        }
        Fill.enabled = visible;
    }
}
