/*
 * Animates one menu button. StartAnimation makes the button rock back and forth and grow to 1.25
 * times its initial scale, and each call plays a random clip. StopAnimation eases the button back
 * to its initial scale and an upright rotation. State moves from Idle to Growing, Active,
 * Shrinking and back to Idle; StartAnimation reads it so that a growing or grown button is not
 * restarted. Every public call first stops the button's running coroutines, so only one set of
 * motions drives the transform at a time.
 */
using System.Collections;
using UnityEngine;
using SagoTouch;
using SagoAudio;
using Touch = SagoTouch.Touch;

namespace SoundBox
{
    public class MenuButton : MonoBehaviour
    {
        /// <summary>
        /// ReturnToIdle keeps Disabled as it is instead of replacing it with Shrinking or Idle.
        /// </summary>
        public enum MenuButtonState
        {
            Idle,
            Growing,
            Active,
            Shrinking,
            Disabled
        }
        
        public enum SoundType
        {
            Xylophone,
            Horns,
            Drums,
            Piano,
            Dog,
            Farm,
            RandomSFX,
            Flute,
            Chimes
        }
        
        /// <summary>
        /// There must be at least one clip, because PlayRandomSound indexes the array with
        /// Random.Range(0, Length).
        /// </summary>
        [SerializeField] protected AudioClip[] m_AudioClips;
        [SerializeField] public SoundType m_Type;
       
        [System.NonSerialized]
        protected Transform m_Transform;
        
        [System.NonSerialized]
        protected Vector3 m_InitialScale;
        
        [System.NonSerialized]
        protected Collider2D m_Collider;
        
        [System.NonSerialized]
        protected Camera m_Camera;
        
        [System.NonSerialized]
        protected Touch m_Touch;
        
        [System.NonSerialized]
        protected Menu m_Menu;
        
        [System.NonSerialized]
        protected AudioPlayer m_AudioPlayer;
        
        [System.NonSerialized]
        protected MenuSceneController m_MenuSceneController;
        
        public void StartAnimation()
        {
            // Skips restarting the coroutines if the button is already growing or grown, but still
            // plays a new sound. A shrink still running is ended first.
            if (State != MenuButtonState.Active && State != MenuButtonState.Growing)
            {
                StopAllCoroutines();
                StartCoroutine(Waving());
                StartCoroutine(Grow());
            }
            
            PlayRandomSound();
        }
        
        public void StopAnimation()
        {
            StopAllCoroutines();
            StartCoroutine(ReturnToIdle());
        }

        protected void Awake()
        {
            // The scale is captured once, so both growing and returning work from this base; a
            // Grow that starts partway through a shrink still ends at exactly 1.25 times this
            // scale.
            m_InitialScale = Transform.localScale;
            State = MenuButtonState.Idle;
        }
        
        protected Transform Transform 
        {
            get
            {
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }
        
        protected Collider2D Collider 
        {
            get
            {
                m_Collider = m_Collider ?? GetComponent<Collider2D>();
                return m_Collider;
            }
        }
        
        protected Camera Camera
        {
            get
            {
                m_Camera = m_Camera ?? SagoTouch.CameraUtils.FindRootCamera(Transform);
                return m_Camera;
            }
        }
        
        protected Menu Menu
        {
            get
            {
                m_Menu = m_Menu ?? GetComponentInParent<Menu>();
                return m_Menu;
            }
        }
        
        protected MenuSceneController MenuSceneController
        {
            get
            {
                m_MenuSceneController = m_MenuSceneController ?? GetComponentInParent<MenuSceneController>();
                return m_MenuSceneController;
            }
        }
		
        protected MenuButtonState State { get; set; }
        
        protected IEnumerator Waving()
        {
            // Each frame moves 0.07 further between the start rotation and plus or minus 5 degrees
            // about z. lerp passes 1 after 15 frames (0.07 times 15 is 1.05), and then the swing
            // flips direction starting from the rotation just reached. The speed depends on frame
            // rate.
            float rotationAmount = 5f;
            float speed = .07f;
            float lerp = 0f;
            Quaternion rotationA = Transform.rotation;
            Quaternion rotationB = Quaternion.Euler(0f, 0f, rotationAmount);
            
            while (true)
            {
                Transform.rotation = Quaternion.Slerp(rotationA, rotationB, lerp);
                lerp += speed;
                
                if (lerp >= 1f)
                {
                    rotationA = Transform.rotation;
                    rotationAmount = -rotationAmount;
                    rotationB = Quaternion.Euler(0f, 0f, rotationAmount);
                    lerp = 0f;
                }
                
                yield return null;
            }
        }
        
        protected IEnumerator Grow()
        {
            State = MenuButtonState.Growing;
            
            float speed = .1f;
            float lerp = 0f;
            float scaleAmount = 1.25f;
            var startScale = Transform.localScale;
            // lerp steps by 0.1, so the growth takes 10 frames. The last frame inside the loop is
            // at 0.9, so the target is assigned after the loop.
            var targetScale = m_InitialScale * scaleAmount;
			
			while (lerp < 1f)
            {
				Transform.localScale = Vector3.Lerp(startScale, targetScale, lerp);
				lerp += speed;
				yield return null;
			}
            
            transform.localScale = targetScale;
            State = MenuButtonState.Active;
        }

        protected IEnumerator ReturnToIdle()
        {
            // Disabled stays as it is; any other state becomes Shrinking during the return.
            State = (State == MenuButtonState.Disabled) ? State : MenuButtonState.Shrinking;
            
            float speed = .1f;
            float lerp = 0f;
            var startRotation = Transform.rotation;
            var targetRotation = Quaternion.identity;
            var startScale = Transform.localScale;
            var targetScale = m_InitialScale;

            // Scale and rotation are blended back together over 10 frames, then both are set
            // exactly.
            while (lerp < 1f)
            {
                Transform.localScale = Vector3.Lerp(startScale, targetScale, lerp);
                Transform.rotation = Quaternion.Slerp(startRotation, targetRotation, lerp);
                lerp += speed;
                yield return null;
            }

            Transform.rotation = targetRotation;
            Transform.localScale = targetScale;
            State = (State == MenuButtonState.Disabled) ? State : MenuButtonState.Idle;
        }
        
        /// <summary>
        /// Maps the touch to a world point through the button's transform and tests it against the
        /// collider. Returns false if the touch, the camera or the collider is missing.
        /// </summary>
        protected bool IsTouchingCollider(Touch touch)
        {
            if (touch != null && Camera != null && Collider != null)
            {
                var ray = SagoTouch.CameraUtils.TouchToWorldPoint(touch, Transform);
                return Collider.OverlapPoint(ray);
            }

            return false;
        }
        
        protected void PlayRandomSound()
        {
            AudioClip clip;
            int index = Random.Range(0, m_AudioClips.Length); 
            clip = m_AudioClips[index];
            // Only the latest AudioPlayer is kept; each call replaces the reference to the
            // previous one without stopping it.
            m_AudioPlayer = SagoAudio.AudioManager.Instance.Play(clip);
        }
    }
}
