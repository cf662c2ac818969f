/*
 * A pooled pop effect that returns itself to the pool once its particle system has stopped. It
 * deactivates, moves under the PopParticlesPool object and adds itself back to
 * PopParticlesController's free list, where Play can pick it up again.
 */
using UnityEngine;

namespace SoundBox
{
    public class PopParticles : MonoBehaviour
    {
        [System.NonSerialized]
        protected Transform m_Transform;
        
        [System.NonSerialized]
        protected ParticleSystem m_ParticleSystem;
        
        [System.NonSerialized]
        protected Transform m_Pool;
        
        [System.NonSerialized]
        protected PopParticlesController m_Controller;
        
        public Transform Transform 
        {
            get
            {
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }
        
        public ParticleSystem ParticleSystem
        {
            get
            {
                if (m_ParticleSystem == null)
                {
                    m_ParticleSystem = GetComponentInChildren<ParticleSystem>();
                }
                
                return m_ParticleSystem;
            }
        }
        
        protected void Update()
        {
            // The controller activates the effect and plays it in the same call, so the first
            // Update already sees it running.
            if (ParticleSystem.isStopped)
            {
                ReturnToPool();
            }
        }

        protected Transform Pool
        {
            get
            {
                // The pool is looked up under the current parent, which is the controller while
                // the effect is in use, and cached for later returns.
                m_Pool = m_Pool ?? Transform.parent.GetComponentInChildren<PopParticlesPool>().Transform;
                return m_Pool;
            }
        }

        protected PopParticlesController Controller
        {
            get
            {
                m_Controller = m_Controller ?? GetComponentInParent<PopParticlesController>();
                return m_Controller;
            }
        }

        protected void ReturnToPool()
        {
            // Deactivating first stops Update from running again, which would otherwise add this
            // entry to the free list again on every frame.
            gameObject.SetActive(false);
            Transform.parent = Pool;
            Controller.PooledParticleSystems.Add(this);
        }
    }
}
