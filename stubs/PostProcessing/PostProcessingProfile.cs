// Stand-in for Unity's post-processing stack v1 profile and bloom model (plain data; not Unity's code).
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
        public BloomModel bloom = new BloomModel();
    }

    [System.Serializable]
    public abstract class PostProcessingModel
    {
    }

    [System.Serializable]
    public class BloomModel : PostProcessingModel
    {
        [System.Serializable]
        public struct BloomSettings
        {
            public float intensity;
        }

        [System.Serializable]
        public struct Settings
        {
            public BloomSettings bloom;
        }

        [SerializeField]
        private Settings m_Settings;

        /// <summary>
        /// A struct: callers copy it, change the copy and write it back.
        /// </summary>
        public Settings settings
        {
            get
            {
                return m_Settings;
            }
            set
            {
                m_Settings = value;
            }
        }
    }
}
