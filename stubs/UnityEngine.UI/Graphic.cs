// Stand-in for UnityEngine.UI.Graphic (plain colour holder for this project's example; not Unity's code).
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
