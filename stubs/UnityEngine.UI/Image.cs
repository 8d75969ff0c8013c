// Stand-in for UnityEngine.UI.Image (keeps sprite, colour and fill amount; not Unity's code).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;

        private float m_FillAmount = 1f;

        /// <summary>
        /// Clamped to 0..1 as in Unity.
        /// </summary>
        public float fillAmount
        {
            get
            {
                return m_FillAmount;
            }
            set
            {
                m_FillAmount = value < 0f ? 0f : (value > 1f ? 1f : value);
            }
        }
    }
}
