// Stand-in for UnityEngine.UI.Text (keeps its text and colour; not Unity's code).
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text = string.Empty;
    }
}
