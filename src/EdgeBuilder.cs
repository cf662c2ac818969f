/*
 * Sizes and places one of four boundary colliders around the camera view when it wakes. Size reads
 * the camera's orthographic view in world units. Initialize moves the object from its starting
 * position onto the matching side of that rectangle and gives it a flat box collider. Ball reads
 * these positions by m_Type to keep balls inside.
 */
using SagoAudio;
using SagoBiz;
using SagoDebug;
using SagoLayout;
using SagoTouch;
using System;
using UnityEngine;

namespace SoundBox
{
    public class EdgeBuilder : MonoBehaviour 
    {
        public enum EdgeType
        {
            Top,
            Bottom,
            Left,
            Right,
        }

        [SerializeField] public EdgeType m_Type;
        [NonSerialized] protected Vector2 m_Size;
        [NonSerialized] protected BoxCollider m_BoxCollider;
        [NonSerialized] protected Camera m_Camera;
        [NonSerialized] protected Transform m_Transform;

        public Transform Transform
        {
            get
            {
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }

        protected void Awake()
        {
            Initialize();
        }
        
        protected BoxCollider BoxCollider
        {
            get
            {
                m_BoxCollider = m_BoxCollider ?? GetComponent<BoxCollider>();
                return m_BoxCollider;
            }
        }

        protected Camera Camera
        {
            get
            {
                m_Camera = m_Camera ?? Transform.parent.parent.GetComponentInChildren<Camera>();
                return m_Camera;
            }
        }

        /// <summary>
        /// Width reduces to orthographicSize × aspect and height to orthographicSize, so this is
        /// the full view size. For example, orthographicSize 5 at 1920×1080 gives (17.78, 10).
        /// Recomputed on every read.
        /// </summary>
        protected Vector2 Size
        {
            get
            {
                var width = Camera.orthographicSize * Screen.width/Screen.height;
                var height = width * Screen.height/Screen.width;
                m_Size = new Vector2(width * 2f, height * 2f);
                return m_Size;
            }
        }

        protected void Initialize()
        {
            BoxCollider.enabled = true;
            var center = (Vector2)Transform.position;
            // topLeft is offset by minus half the size on both axes, so bottomLeft and bottomRight
            // carry the larger y.
            var topLeft = new Vector2(center.x - Size.x / 2f, center.y - Size.y / 2f);
            var bottomLeft = new Vector2(topLeft.x, topLeft.y + Size.y);
            var topRight = new Vector2(topLeft.x + Size.x, topLeft.y);
            var bottomRight = new Vector2(topRight.x, topRight.y + Size.y);


            var size = new Vector3();
            var edgeCenter = new Vector2();

            var length = 1f;
            var width = 0f;
            var height = 0f;

            var x = Transform.position.x;
            var y = Transform.position.y;

            // Horizontal edges get the full view width and zero height, and vertical edges get the
            // full height and zero width; depth is always 1. Example with a start of (0, 0) and
            // Size (17.78, 10): Top moves to (0, 5) with box (17.78, 0, 1), and Left moves to
            // (-8.89, 0) with box (0, 10, 1).
            switch(m_Type)
            {
                case EdgeType.Top:
                width = Mathf.Abs(bottomLeft.x - bottomRight.x);
                y = bottomLeft.y;
                break;
                case EdgeType.Bottom:
                width = Mathf.Abs(topLeft.x - topRight.x);
                y = topLeft.y;
                break;
                case EdgeType.Left:
                height = Mathf.Abs(bottomLeft.y - topLeft.y);
                x = bottomLeft.x;
                break;
                case EdgeType.Right:
                height = Mathf.Abs(bottomRight.y - topRight.y);
                x = bottomRight.x;
                break;
            }

            edgeCenter = new Vector2(x, y);
            size = new Vector3(width, height, length);
            // Assigning a Vector2 to the position sets z to 0.
            Transform.position = edgeCenter;
            BoxCollider.size = size;
        }

    }
}
