/*
 * Keeps a fixed pool of 20 pop effects and plays them at the positions it is asked for. Awake
 * builds the pool from the single PopParticles child, which serves as the template. Play takes the
 * first free entry, moves it under this controller, places it, activates it and starts its
 * particles. When no entry is free, the request is dropped. Entries come back through
 * PopParticles.ReturnToPool, which appends them to PooledParticleSystems.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SoundBox
{
    public class PopParticlesController : MonoBehaviour
    {
        [System.NonSerialized]
        protected Transform m_Transform;
        
        [System.NonSerialized]
        protected List<PopParticles> m_PooledParticleSystems;

        [System.NonSerialized]
        protected PopParticlesPool m_Pool;
        
        public Transform Transform 
        {
            get
            {
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }
        
        public List<PopParticles> PooledParticleSystems
        {
            get
            {
                m_PooledParticleSystems = m_PooledParticleSystems ?? new List<PopParticles>();
                return m_PooledParticleSystems;
            }
        }
        
        public void Play(Vector2 position)
        {
            if (PooledParticleSystems.Count > 0)
            {
                // Entries are taken from the front and returned ones are appended at the back, so
                // the entry that has been idle longest is reused first.
                var popParticles = PooledParticleSystems[0];
                popParticles.Transform.parent = Transform;
                popParticles.Transform.position = position;
                popParticles.gameObject.SetActive(true);
                popParticles.ParticleSystem.Play();
                PooledParticleSystems.RemoveAt(0);
            }
        }
        
        private void Awake()
        {
            PopulatePool();
        }

        protected int MaxPopParticles
        {
            get
            {
                // This total includes the template, so PopulatePool creates 19 clones.
                return 20;
            }
        }

        protected PopParticlesPool Pool
        {
            get
            {
                m_Pool = m_Pool ?? Transform.GetComponentInChildren<PopParticlesPool>();
                return m_Pool;
            }
        }

        protected void PopulatePool()
        {
            // A PopParticles child must exist at Awake. The template becomes the first pool entry
            // instead of being thrown away.
            PopParticles popParticles = Transform.GetComponentInChildren<PopParticles>();
            PooledParticleSystems.Add(popParticles);
            popParticles.Transform.parent = Pool.Transform;
            popParticles.name = "PopParticles";
            
            while (PooledParticleSystems.Count < MaxPopParticles)
            {
                GameObject instance = Instantiate(popParticles.gameObject, Vector3.zero, Quaternion.identity);
                PooledParticleSystems.Add(instance.GetComponent<PopParticles>());
                instance.transform.parent = Pool.Transform;
                // Renaming replaces the "(Clone)" suffix that Unity adds to instantiated objects,
                // so every entry has the same name.
                instance.name = "PopParticles";
                instance.SetActive(false);
            }

            // The template is deactivated only after all the clones have been made from it.
            popParticles.gameObject.SetActive(false);
        }
    }
}
