/*
 * Plays an outro character's appear animation and passes control on to its exit. Play sets the
 * character's appear clip, scales the object up from zero, and pulls it toward the camera's centre
 * when it sits near a screen edge. When the mesh animator reports a stop, OutroExit plays the same
 * character and this renderer is hidden. Outro.OutroCharacter is used as an index both here and in
 * OutroExit, so both clip arrays must follow its order. MoveCloserToCenter also moves OutroExit to
 * the final spot, so the exit begins where the appear ends.
 */
using System.Collections;
using UnityEngine;
using SagoTouch;
using SagoMesh;
using SagoEasing;

namespace SoundBox
{
    public class OutroAppear : MonoBehaviour, IMeshAnimatorObserver
    {
        [SerializeField]
        protected MeshAnimation[] m_Appears;
        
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
        protected OutroExit m_OutroExit;
        
        [System.NonSerialized]
        protected Outro.OutroCharacter m_OutroCharacter;
        
        [System.NonSerialized]
        protected Camera m_Camera;
        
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
            // Ends any grow or move left from an earlier Play before starting again.
            StopAllCoroutines();
            
            m_OutroCharacter = outroCharacter;
            // The scale is zero before the first frame is shown, so Grow starts from nothing.
            Transform.localScale = Vector3.zero;
            // The enum value picks the clip, so m_Appears must follow Outro.OutroCharacter's
            // order.
            MeshAnimationSource.Animation = m_Appears[(int)outroCharacter];
            MeshRenderer.enabled = true;
            // Rewinds to the first frame so a replayed clip starts from the beginning.
            MeshAnimator.Jump(0);
            MeshAnimator.Play();  
            
            StartCoroutine(Grow());
            
            // The edge margin scales with the game's ScaleMod; for example, a ScaleMod of 2 gives
            // a 3 unit margin.
            float radius = 1.5f;
            if (IsCloseToEdge(Transform.position, radius * Game.Instance.ScaleMod.Value))
            {
                StartCoroutine(MoveCloserToCenter());
            }
        }
        
        public void OnMeshAnimatorJump(MeshAnimator animator)
        {

        }
        
        public void OnMeshAnimatorPlay(MeshAnimator animator)
        {

        }
        
        /// <summary>
        /// The end of the appear clip starts the exit for the same character, which was stored in
        /// Play.
        /// </summary>
        public void OnMeshAnimatorStop(MeshAnimator animator)
        {
            OutroExit.Play(m_OutroCharacter);
            MeshRenderer.enabled = false;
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

        protected OutroExit OutroExit
        {
            get
            {
                // The exit is looked up under the parent Outro, not under this object.
                m_OutroExit = m_OutroExit ?? Outro.GetComponentInChildren<OutroExit>();
                return m_OutroExit;
            }
        }
        
        protected Camera Camera
        {
            get
            {
                m_Camera = m_Camera ?? CameraUtils.FindRootCamera(Transform);
                return m_Camera;
            }
        }
        
        /// <summary>
        /// Returns true when a circle of this radius around the position crosses any side of the
        /// camera's view. For example, with the camera at x 0, halfWidth 8.89 and radius 1.5, a
        /// position at x 7.5 reaches 9.0, which is past 8.89, so the result is true.
        /// </summary>
        protected bool IsCloseToEdge(Vector2 position, float radius)
        {
            // The half width is orthographicSize times the aspect and the half height reduces to
            // orthographicSize; e.g. size 5 on 1920x1080 gives about 8.89 and 5.
            float halfWidth = Camera.orthographicSize * Screen.width / Screen.height;
            float halfHeight = halfWidth * Screen.height / Screen.width;
            
            float rightMargin = Camera.transform.position.x + halfWidth;
            float leftMargin = Camera.transform.position.x - halfWidth;
            float topMargin = Camera.transform.position.y + halfHeight;
            float bottomMargin = Camera.transform.position.y - halfHeight;
            
            if (position.x + radius > rightMargin)
            {
                return true;
            }
            
            if (position.y + radius > topMargin)
            {
                return true;
            }
            
            if (position.x - radius < leftMargin)
            {
                return true;
            }
            
            if (position.y - radius < bottomMargin)
            {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Scales from zero to one over 0.35 s, ending at exactly one.
        /// </summary>
        protected IEnumerator Grow()
        {
            float elapsed = 0f;
            float duration = .35f;
            Vector3 start = Vector3.zero;
            Vector3 target = Vector3.one;
            
            while (elapsed < duration)
            {
                // The step uses elapsed time instead of a per-frame amount, so the duration does
                // not depend on frame rate.
                float lerp = elapsed / duration;
                Vector3 newScale = Vector3.Lerp(start, target, lerp);
                Transform.localScale = newScale;
                
                elapsed += Time.deltaTime;
                yield return null;
            }
            
            Transform.localScale = target;
        }
        
        protected IEnumerator MoveCloserToCenter()
        {
            float elapsed = 0f;
            float duration = .35f;
            Vector3 start = Transform.position;
            Vector3 center = Camera.transform.position;
            // The end point is 40% of the way from the start to the camera's position. Start (10,
            // 0) with the camera at (0, 0) gives (6, 0). The z value is blended 40% toward the
            // camera's z in the same way.
            Vector3 end = Vector3.Lerp(start, center, .4f);
            // The exit object is placed at the end point right away, before this motion finishes.
            OutroExit.Transform.position = end;
            
            while (elapsed < duration)
            {
                float lerp = elapsed / duration;
                Transform.position = Quadratic.EaseOut(start, end, lerp);
                
                elapsed += Time.deltaTime;
                yield return null;
            }
            
            // lerp stays below 1 inside the loop, so the exact end point is set here.
            Transform.position = end;
        }
    }
}
