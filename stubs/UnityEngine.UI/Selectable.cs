// Stand-in for UnityEngine.UI.Selectable (only the interactable flag; not Unity's code).
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }
}
