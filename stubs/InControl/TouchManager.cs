// Stand-in for InControl's TouchManager: the scene's touch-controls manager (a singleton component; Instance finds
// the one in the scene or makes one). Draws no touch controls; controlsEnabled just holds whether they are shown.
using UnityEngine;

namespace InControl
{
    public class TouchManager : MonoBehaviour
    {
        static TouchManager instance;

        public bool controlsEnabled { get; set; } = true;

        public static TouchManager Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<TouchManager>();
                if (instance == null)
                {
                    var go = new GameObject("TouchManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<TouchManager>();
                }
                return instance;
            }
        }

        void Awake()
        {
            if (instance == null) instance = this;
        }

        void OnDestroy()
        {
            if (instance == this) instance = null;
        }
    }
}
