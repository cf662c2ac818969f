/*
 * Plays an outro character's exit animation and moves the character off screen. Each character
 * family has its own coroutine: the two Fins exits fall, Harvey flies diagonally upward, Jinja
 * sinks slowly and Robin eases out sideways. The per-frame exits move until the renderer is no
 * longer visible, and the Fins exits then play a splash at the final x. Every coroutine ends in
 * Reset, which hides the object, moves it back to its local origin, clears Outro.IsPlaying and
 * rewinds the animator. SpeedModifier doubles the per-frame steps on slow devices.
 */
using System.Collections;
using UnityEngine;
using SagoMesh;
using SagoEasing;

namespace SoundBox
{
    public class OutroExit : MonoBehaviour
    {
        [SerializeField]
        protected MeshAnimation[] m_Exits;
        
        [System.NonSerialized]
        protected Transform m_Transform;
        
        [System.NonSerialized]
        protected MeshAnimationSource m_MeshAnimationSource;
        
        [System.NonSerialized]
        protected MeshAnimator m_MeshAnimator;
        
        [System.NonSerialized]
        protected MeshRenderer m_MeshRenderer;
        
        [System.NonSerialized]
        protected Outro m_Outro;
        
        [System.NonSerialized]
        protected Camera m_Camera;
        
        [System.NonSerialized]
        protected FinsSplash m_FinsSplash;

        [System.NonSerialized]
        protected float? m_SpeedModifier;
                
        public Transform Transform 
        {
            get
            {
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }
        
        public void Play(Outro.OutroCharacter outroCharacter)
        {
            // Ends an exit still running from an earlier Play.
            StopAllCoroutines();
            
            // The enum value picks the clip, so m_Exits must follow Outro.OutroCharacter's order.
            MeshAnimationSource.Animation = m_Exits[(int)outroCharacter];
            MeshRenderer.enabled = true;
            MeshAnimator.Jump(0);
            MeshAnimator.Play();
            
            // A character missing from this switch gets the animation but no movement coroutine,
            // so Reset never runs for it.
            switch (outroCharacter)
            {
                case Outro.OutroCharacter.Fins1:
                StartCoroutine(FinsExit1());
                break;
                case Outro.OutroCharacter.Fins2:
                StartCoroutine(FinsExit2());
                break;
                case Outro.OutroCharacter.Harvey1:
                case Outro.OutroCharacter.Harvey2:
                StartCoroutine(HarveyExit());
                break;
                case Outro.OutroCharacter.Jinja1:
                case Outro.OutroCharacter.Jinja2:
                StartCoroutine(JinjaExit());
                break;
                case Outro.OutroCharacter.Robin1:
                case Outro.OutroCharacter.Robin2:
                StartCoroutine(RobinExit());
                break;
            }
        }
        
        protected MeshAnimationSource MeshAnimationSource
        {
            get
            {
                m_MeshAnimationSource = m_MeshAnimationSource ?? GetComponent<MeshAnimationSource>();
                return m_MeshAnimationSource;
            }
        }
        
        protected MeshAnimator MeshAnimator
        {
            get
            {
                m_MeshAnimator = m_MeshAnimator ?? GetComponent<MeshAnimator>();
                return m_MeshAnimator;
            }
        }
        
        protected MeshRenderer MeshRenderer
        {
            get
            {
                m_MeshRenderer = m_MeshRenderer ?? GetComponentInChildren<MeshRenderer>();
                return m_MeshRenderer;
            }
        }
        
        protected Outro Outro
        {
            get
            {
                m_Outro = m_Outro ?? GetComponentInParent<Outro>();
                return m_Outro;
            }
        }
        
        protected Camera Camera
        {
            get
            {
                // The camera is found under this object's grandparent, so the exit must sit two
                // levels below that camera's parent.
                m_Camera = m_Camera ?? Transform.parent.parent.GetComponentInChildren<Camera>();
                return m_Camera;
            }
        }
        
        protected FinsSplash FinsSplash
        {
            get
            {
                // The splash is looked up among the children of this object's parent.
                m_FinsSplash = m_FinsSplash ?? Transform.parent.GetComponentInChildren<FinsSplash>();
                return m_FinsSplash;
            }
        }

        protected float? SpeedModifier
        {
            get
            {
                // Worked out once and cached: 2 on a slow device, otherwise 1. After this it
                // always has a value, so callers read .Value.
                if (!m_SpeedModifier.HasValue) 
                {
                    m_SpeedModifier = (Game.Instance.IsSlowDevice) ? 2f : 1f;
                }
                
                return m_SpeedModifier;
            }
        }
        
        /// <summary>
        /// Finds a point past the screen edge on the side opposite to Robin, at the camera's
        /// height, keeping his z. For example, with the camera at x 0, halfWidth 8.89 and a 2 unit
        /// wide mesh (2.4 after the extra 20%), starting on the left gives x 11.29.
        /// </summary>
        protected Vector3 FindRobinsExit()
        {
            bool fromLeft = IsOnLeftScreenHalf();
            float halfWidth = Camera.orthographicSize * Screen.width / Screen.height;
            float width = MeshRenderer.bounds.size.x;
            width *= 1.2f; // Add 20% to make sure he goes completely off camera.
            float x = (fromLeft) ? Camera.transform.position.x + halfWidth + width : Camera.transform.position.x - halfWidth - width;
            float y = Camera.transform.position.y;
            float z = Transform.position.z;
            return new Vector3(x, y, z);
        }
        
        /// <summary>
        /// The name matches Unity's editor Reset message, so the editor also calls this method when
        /// the component is added or reset.
        /// </summary>
        protected void Reset()
        {
            MeshRenderer.enabled = false;
            Transform.localPosition = Vector3.zero;

            Outro.IsPlaying = false;
            
            MeshAnimator.Stop();
            MeshAnimator.Jump(0);
        }
        
        protected bool IsOnLeftScreenHalf()
        {
            return Transform.position.x < Camera.transform.position.x;
        }
        
        protected IEnumerator FinsExit1()
        {
            Vector3 translation = Vector3.down;
            Vector3 acceleratingSpeed = new Vector3();
            float maxSpeed = .15f * SpeedModifier.Value;
            float elapsed = 0f;
            float accelerationTime = .4f;
            
            // Waits one frame so the renderer enabled in Play has been drawn; before that
            // isVisible would still be false and the loop would end at once.
            yield return null;

            while (MeshRenderer.isVisible)
            {
                // Speed eases up from 0 to maxSpeed over 0.4 s and then stays there. At 0.2 s lerp
                // is 0.5. The step is applied once per frame, so the speed depends on frame rate.
                float lerp = Mathf.Clamp(elapsed / accelerationTime, 0f, 1f);
                float speed = Sine.EaseIn(0f, maxSpeed, lerp);
                acceleratingSpeed = translation * speed;
                
                // Translate defaults to local space, so down follows the object's own rotation.
                Transform.Translate(acceleratingSpeed);
                
                elapsed += Time.deltaTime;
                yield return null;
            }

            // The splash appears at the x where the character left the view.
            FinsSplash.Play(Transform.position.x);
            
            Reset();
        }
        
        protected IEnumerator FinsExit2()
        {
            Vector3 translation = Vector3.down;
            float speed = .15f * SpeedModifier.Value;
            translation *= speed;

            yield return null;

            while (MeshRenderer.isVisible)
            {
                Transform.Translate(translation);
                yield return null;
            }

            FinsSplash.Play(Transform.position.x);
            
            Reset();
        }
        
        protected IEnumerator HarveyExit()
        {
            bool isLeftHalf = IsOnLeftScreenHalf();
            // On the left half the character moves up and to the right, on the right half up and
            // to the left, by 0.125 units per axis each frame (0.25 on a slow device). World space
            // ignores the object's rotation.
            Vector3 translation = (isLeftHalf) ? new Vector3(.5f, .5f, 0f) : new Vector3(-.5f, .5f, 0f);
            float speed = .25f * SpeedModifier.Value;
            translation *= speed;

            yield return null;

            while (MeshRenderer.isVisible)
            {
                Transform.Translate(translation, Space.World);
                yield return null;
            }
            
            Reset();
        }
        
        protected IEnumerator JinjaExit()
        {
            Vector3 translation = Vector3.down;
            // At 0.08 units per frame this is the slowest of the falling exits.
            float speed = .08f * SpeedModifier.Value;
            translation *= speed;

            yield return null;

            while (MeshRenderer.isVisible)
            {
                Transform.Translate(translation);
                yield return null;
            }
            
            Reset();
        }
        
        protected IEnumerator RobinExit()
        {
            Vector3 start = Transform.position;
            Vector3 end = FindRobinsExit();
            float elapsed = 0f;
            float speed = .075f / SpeedModifier.Value;
            // Duration grows with distance: 20 units at 0.075 gives 1.5 s. A slow device halves
            // that, as the per-frame exits move twice as far each frame.
            float duration = Vector2.Distance(start, end) * speed;

            yield return null;

            // There is no final snap to the end point, because Reset right after this returns the
            // local position to zero. If start and end are the same point, duration is 0 and the
            // loop is skipped.
            while (elapsed < duration)
            {
                float lerp = elapsed / duration;
                Vector3 newPosition = Back.EaseIn(start, end, lerp);
                Transform.position = newPosition;
                
                elapsed += Time.deltaTime;
                yield return null;
            }
            
            Reset();
        }
    }
}
