/*
 * Shows the linked marker while this object's renderer is off-screen and hides it once it is
 * visible again.
 */
using UnityEngine;

public class EnemyMarkerConnector : MonoBehaviour
{
    public GameObject Marker;

    private void OnBecameInvisible()
    {
        if (Marker != null)
            Marker.SetActive(true);
    }

    private void OnBecameVisible()
    {
        if (Marker != null)
            Marker.SetActive(false);
    }
}
