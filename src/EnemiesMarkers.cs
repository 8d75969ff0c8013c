/*
 * Keeps a UI marker on its enemy's screen position each physics step, clamped just outside the
 * screen edges, and destroys the marker once the enemy is gone.
 */
using UnityEngine;

public class EnemiesMarkers : MonoBehaviour
{
    public Transform ConnectedEnemy;
    public float size = 20;

    private RectTransform selfTransform;

    #region MONO 

    private void Awake()
    {
        selfTransform = GetComponent<RectTransform>();
    }

    private void FixedUpdate()
    {
        if (ConnectedEnemy == null)
        {
            Destroy(gameObject);
            return;
        }

        Vector2 screenPos = Camera.main.WorldToScreenPoint(ConnectedEnemy.position);

        float screenHeight = Screen.height;
        float screenWidth = Screen.width;

        screenPos -= new Vector2(screenWidth / 2, screenHeight / 2);

        // Example: with width 1080 and size 20, an enemy at screen x 2000 sits 1460 from centre
        // and is clamped to 560.
        Vector2 clamped = new Vector2(Mathf.Clamp(screenPos.x, - screenWidth / 2 - size, screenWidth / 2 + size), Mathf.Clamp(screenPos.y, - screenHeight / 2 - size, screenHeight / 2 + size));

        selfTransform.anchoredPosition = clamped;
    }
    #endregion
}
