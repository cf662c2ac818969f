/*
 * Marks the object that holds idle pop effects; both pop classes find it by this component.
 */
using UnityEngine;

namespace SoundBox
{
    public class PopParticlesPool : MonoBehaviour
    {
        protected Transform m_Transform;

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
