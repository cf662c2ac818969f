// Stand-in for the SagoBiz business-services controller: a plain stand-in, not the service. Instance
// is the live Controller or null; Native.OperatingSystemVersion is a setting of that Controller.
using UnityEngine;

namespace SagoBiz
{
    public class Controller : MonoBehaviour
    {
        [System.Serializable]
        public class NativeInfo
        {
            public string OperatingSystemVersion;
        }

        protected static Controller s_Instance;
        [SerializeField] protected NativeInfo m_Native = new NativeInfo();

        public static Controller Instance
        {
            get { return s_Instance; }
        }

        public NativeInfo Native
        {
            get { return m_Native; }
        }

        protected void Awake()
        {
            s_Instance = this;
        }
    }
}
