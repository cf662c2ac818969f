// Stand-in for the SagoLayout library: the Artboard that holds a scene's laid-out content. A small
// working replacement written from SoundBox's calls.
using UnityEngine;

namespace SagoLayout
{
    public class Artboard : MonoBehaviour
    {
        [System.NonSerialized] protected Transform m_Transform;

        public Transform Transform
        {
            get
            {
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }
    }
}
