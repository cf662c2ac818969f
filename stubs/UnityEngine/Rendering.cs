// Stand-in for the Unity engine's rendering (UnityEngine): orthographic cameras, meshes, materials,
// renderers and particle systems. Nothing is drawn; renderers only know where they are and whether a
// camera sees them. A plain stand-in of what SoundBox calls, not a renderer.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class Material : Object
    {
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public sealed class Camera : Component
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// orthographicSize x the screen's aspect across, orthographicSize up and down.
        /// </summary>
        internal Bounds View
        {
            get { return new Bounds(transform.position, new Vector3(2f * orthographicSize * Screen.width / Screen.height, 2f * orthographicSize, 1e6f)); }
        }

        /// <summary>
        /// A screen point in pixels, origin bottom-left, to the world; z is the distance from the
        /// camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var view = View;
            return new Vector3(view.min.x + position.x / Screen.width * view.size.x, view.min.y + position.y / Screen.height * view.size.y, view.center.z + position.z);
        }
    }

    public sealed class MeshRenderer : Component
    {
        public bool enabled = true;
        public Material material;

        /// <summary>
        /// The mesh bounds, scaled and placed with the object.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                var local = filter != null && filter.mesh != null ? filter.mesh.bounds : new Bounds();
                return new Bounds(transform.TransformPoint(local.center), Physics.Size(local.size, transform));
            }
        }

        public bool isVisible
        {
            get { return enabled && gameObject.activeInHierarchy && Object.FindObjectsOfType<Camera>().Any(camera => camera.View.Intersects(bounds)); }
        }
    }

    public sealed class ParticleSystem : Component
    {
        public float duration = 1f;
        [NonSerialized] private double m_StoppedAt = double.MinValue;

        public bool isPlaying
        {
            get { return Host.Now < m_StoppedAt; }
        }

        public bool isStopped
        {
            get { return !isPlaying; }
        }

        public void Play()
        {
            m_StoppedAt = Host.Now + duration;
        }
    }
}
