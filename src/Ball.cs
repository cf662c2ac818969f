/*
 * A pooled, draggable physics ball that plays a note when a drag starts and on hard collisions,
 * and grows a highlight that can end in an outro. The configure methods pick the mesh, sphere
 * radius and BallSize, and BallSize later selects both the note clip and the shared audio player
 * kept in Game.Instance. While StartDrag has set a Touch, each FixedUpdate pulls the ball toward
 * it and updates the highlight, until StopDrag clears it. Every fixed step also caps the speed of
 * undragged balls and keeps the ball inside the four EdgeBuilder edges. ReturnToPool moves the
 * ball from TouchCanvas.Balls back into the BallPool list and deactivates it.
 */
using SagoAudio;
using SagoBiz;
using SagoCollection;
using SagoData;
using SagoDebug;
using SagoLayout;
using SagoTouch;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SoundBox
{
    public class Ball : MonoBehaviour 
    {
        /// <summary>
        /// Indexed by (int)BallSize in ConfigureRegularBall, so it needs an entry for every size
        /// passed there.
        /// </summary>
        [SerializeField] protected Mesh[] m_BallMeshesRegular;
        /// <summary>
        /// ConfigureFancyBall picks one at random, and the picked index also becomes the ball's
        /// BallSize.
        /// </summary>
        [SerializeField] protected Mesh[] m_BallMeshesFancy;
        /// <summary>
        /// Radii indexed by (int)BallSize for regular balls; the last entry is the radius of every
        /// fancy ball.
        /// </summary>
        [SerializeField] protected float[] m_BallRadii;
        /// <summary>
        /// Note clips indexed by (int)BallSize, read in PlayNote only when no shared player exists
        /// yet for that size.
        /// </summary>
        [SerializeField] protected AudioClip[] m_Sounds;
        /// <summary>
        /// Clip for the first five pop players that Pop creates; later pops replay those players.
        /// </summary>
        [SerializeField] protected AudioClip m_PopSound;
        /// <summary>
        /// Put back on the collider by StopDrag, after StartDrag has set the material to null.
        /// </summary>
        [SerializeField] protected PhysicMaterial m_Bouncy;

        /// <summary>
        /// Cached on first read; the other component getters below follow the same lazy pattern.
        /// </summary>
        public Transform Transform
        {
            get
            {
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }
        [NonSerialized] protected Transform m_Transform;

        public GameObject GameObject
        {
            get
            {
                m_GameObject = m_GameObject ?? gameObject;
                return m_GameObject;
            }
        }
        [NonSerialized] protected GameObject m_GameObject;
        /// <summary>
        /// Non-null only while the ball is dragged: FixedUpdate drags and updates the highlight
        /// only when it is set, and LimitVelocity skips its clamp while it is set.
        /// </summary>
        public SagoTouch.Touch Touch { get; set; }
        /// <summary>
        /// Selects the note clip and the shared audio player in PlayNote, and is handed to the
        /// outro together with IsFancy when the highlight finishes growing.
        /// </summary>
        public BallSize BallSize { get; set; }
       
        public Rigidbody RigidBody
        {
            get
            {
                m_Rigidbody = m_Rigidbody ?? GetComponent<Rigidbody>();
                return m_Rigidbody;
            }
        }
        [NonSerialized] protected Rigidbody m_Rigidbody;
        
        public bool IsFancy { get; set; }
        
        /// <summary>
        /// The collider must be a SphereCollider, because the as-cast yields null otherwise and
        /// reading radius then throws. ContainBall uses this value to inset its bounds.
        /// </summary>
        public float Radius
        {
            get
            {
                return (Collider as SphereCollider).radius;
            }
        }
        
        /// <summary>
        /// The size is used as one index into both the radius array and the regular mesh array. For
        /// example, a size with value 2 uses m_BallRadii[2] and m_BallMeshesRegular[2].
        /// </summary>
        public void ConfigureRegularBall(BallSize size)
        {
            var index = (int)size;
            (Collider as SphereCollider).radius = m_BallRadii[index];
            MeshFilter.mesh = m_BallMeshesRegular[index];
            BallSize = size;
            IsFancy = false;
        }
        
        public void ConfigureFancyBall()
        {
            // Every fancy ball gets the last radius in the array, whatever mesh is picked.
            var radius = m_BallRadii[m_BallRadii.Length - 1];
            (Collider as SphereCollider).radius = radius;

            // Range with int arguments excludes the upper bound, so index runs from 0 to the
            // length minus 1.
            var index = UnityEngine.Random.Range(0, m_BallMeshesFancy.Length); 
            MeshFilter.mesh = m_BallMeshesFancy[index];
            IsFancy = true;
            // The mesh index doubles as the size. A fancy ball with mesh 1 therefore plays the
            // note of size value 1 and shares that size's audio player.
            BallSize = (BallSize)index;
        }
        
        /// <summary>
        /// Takes the ball out of the active set and puts it back in the pool. It leaves both
        /// TouchCanvas lists, is reparented under the pool and parked at (1000, 1000) with z of 0,
        /// and is then deactivated so that FixedUpdate stops running on it.
        /// </summary>
        public void ReturnToPool()
        {
            TouchCanvas.Balls.Remove(this);
            BallPool.Balls.Add(this);
            Transform.parent = BallPool.Transform;
            Transform.position = new Vector2(1000f, 1000f);
            TouchCanvas.DraggingBalls.Remove(this);
            GameObject.SetActive(false);
        }

        /// <summary>
        /// Particles always play at the ball's position. The sound is throttled through at most
        /// five shared players kept in Game.Instance.PopAudioPlayers.
        /// </summary>
        public void Pop(bool playSound)
        {
            PopParticlesController.Play(Transform.position);
            if (playSound)
            {
                var waitTime = 250; //ms
                var playerMax = 5;
                Game.AudioPlayerTimeStamped pair;
                // Current wall-clock time in milliseconds, compared with each player's last play
                // time.
                var ticks = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                // Once all five players exist, the list works as a round robin. The oldest player,
                // at index 0, is replayed only if its last play was more than 250 ms ago, and it
                // then moves to the end. Otherwise this pop makes no sound.
                if (Game.Instance.PopAudioPlayers.Count == playerMax)
                {
                    pair = Game.Instance.PopAudioPlayers[0];
                    if (ticks - pair.timeStamp > waitTime)
                    {
                        pair.player.Play();
                        // pair is a struct copy, so the new timestamp only takes effect because
                        // this copy is re-added to the list below.
                        pair.timeStamp = ticks;
                        Game.Instance.PopAudioPlayers.RemoveAt(0);
                        Game.Instance.PopAudioPlayers.Add(pair);
                    }
                }
                else if (Game.Instance.PopAudioPlayers.Count < playerMax)
                {
                    // With fewer than five players, a new one is created through
                    // AudioManager.Instance.Play, flagged DontPool and stored with the current
                    // time.
                    var player = AudioManager.Instance.Play(m_PopSound);
                    player.DontPool = true;
                    pair = new Game.AudioPlayerTimeStamped(ticks, player);
                    Game.Instance.PopAudioPlayers.Add(pair);
                }
            }
        }

        /// <summary>
        /// Stops the hint timer and shows the highlight in the Waiting state, so that
        /// UpdateHighlight can start a grow. The ball is added to DraggingBalls only once, however
        /// often this is called.
        /// </summary>
        public void StartDrag(SagoTouch.Touch touch)
        {
            Hint.StopTimer();
            Highlight.MeshRenderer.enabled = true;
            Highlight.State = Highlight.HighlightState.Waiting;
            Touch = touch;
            if (TouchCanvas.DraggingBalls.Contains(this) == false)
            {
                TouchCanvas.DraggingBalls.Add(this);
            }
            // Mass is multiplied by five while the ball is dragged and is restored from
            // InitialMass in StopDrag. Drag scales its force by mass, so the pull toward the touch
            // is unchanged, but the ball is heavier in collisions.
            RigidBody.mass*= 5f;
            // Plays the note at full volume, subject to the 250 ms throttle in PlayNote.
            PlayNote(1f);
            Collider.material = null;
        }

        /// <summary>
        /// Undoes StartDrag. It hides and resets the highlight, which also stops any grow or shrink
        /// and the slide whistle. It clears Touch so FixedUpdate stops dragging, and it restores
        /// mass and bounciness.
        /// </summary>
        public void StopDrag()
        {
            Highlight.MeshRenderer.enabled = false;
            Touch = null;
            Highlight.Reset();
            TouchCanvas.DraggingBalls.Remove(this);
            RigidBody.mass = InitialMass;
            Collider.material = m_Bouncy;
        }

        /// <summary>
        /// All balls of one BallSize share one player in Game.Instance.BallAudioPlayers, and a size
        /// sounds at most once per 250 ms. For example, two same-size balls colliding call this
        /// twice within the same moment, but only one note plays.
        /// </summary>
        public void PlayNote(float volume)
        {
            var waitTime = 250; //ms
            Game.AudioPlayerTimeStamped pair;
            var ticks = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            if (Game.Instance.BallAudioPlayers.TryGetValue(BallSize, out pair))
            {
                if (ticks - pair.timeStamp > waitTime)
                {
                    pair.player.Volume = volume;
                    pair.player.Play();
                    pair.timeStamp = ticks;
                    // pair is a struct copy, so it must be written back for the new timestamp to
                    // stick.
                    Game.Instance.BallAudioPlayers[BallSize] = pair;
                }
            }
            else
            {
                // First note for this size: its player is created from m_Sounds[(int)BallSize] and
                // registered, so later calls take the throttled branch above.
                var index = (int)BallSize;
                var sound = m_Sounds[index];
                var player = AudioManager.Instance.Play(sound);
                player.Volume = volume;
                player.DontPool = true;
                pair = new Game.AudioPlayerTimeStamped(ticks, player);
                Game.Instance.BallAudioPlayers.Add(BallSize, pair);
            }
        }

        /// <summary>
        /// Dragging and the highlight update run only while the ball is touched. The speed cap runs
        /// next and itself skips dragged balls. Containment runs last and snaps the ball back
        /// inside the edges.
        /// </summary>
        protected void FixedUpdate()
        {
            if (Touch != null)
            {
                Drag();
                UpdateHighlight();
            }
            LimitVelocity();
            ContainBall();
        }

        /// <summary>
        /// Records the mass before any drag multiplies it; StopDrag restores this value.
        /// </summary>
        protected void Awake()
        {
            InitialMass = RigidBody.mass;
        }
        
        /// <summary>
        /// Every collision resets the hint timer. A relative speed above 2.5 plays a note at volume
        /// sqrMag / 30, capped at 1. For example, speed 4 gives 16 / 30 ≈ 0.53, and any speed above
        /// about 5.48 gives full volume.
        /// </summary>
        protected void OnCollisionEnter(Collision coll)
        {
            Hint.ResetTimer();
            var min = 2.5f;
            var sqrMag = coll.relativeVelocity.sqrMagnitude;
            if (sqrMag > min*min)
            {
                var divisor = 30f;
                var volume = Mathf.Clamp(sqrMag/divisor, 0f, 1f);
                PlayNote(volume);
            }

            // Squared so that it compares directly with sqrMag. The particle burst needs a
            // relative speed above 10 and does not restart while it is already playing.
            var minPopVel = 10f;
            minPopVel *= minPopVel;
            if (ParticleSystem.isPlaying == false && sqrMag > minPopVel)
            {
                ParticleSystem.Play();
            }
        }

        protected Camera Camera
        {
            get
            {
                // Found from the ball's transform by CameraUtils; Drag uses it to map the touch
                // into world space.
                m_Camera = m_Camera ?? CameraUtils.FindRootCamera(Transform);
                return m_Camera;
            }
        }
        [NonSerialized] protected Camera m_Camera;

        protected Collider Collider
        {
            get
            {
                m_Collider = m_Collider ?? GetComponent<Collider>();
                return m_Collider;
            }
        }
        [NonSerialized] protected Collider m_Collider;

        protected Highlight Highlight
        {
            get
            {
                m_Highlight = m_Highlight ?? GetComponentInChildren<Highlight>();
                return m_Highlight;
            }
        }
        [NonSerialized] protected Highlight m_Highlight;

        protected MeshFilter MeshFilter
        {
            get
            {
                m_MeshFilter = m_MeshFilter ?? GetComponent<MeshFilter>();
                return m_MeshFilter;
            }
        }
        [NonSerialized] protected MeshFilter m_MeshFilter;

        protected ParticleSystem ParticleSystem
        {
            get
            {
                if(m_ParticleSystem == null)
                {
                    // The collision particle system in this ball's children, distinct from the pop
                    // particles controller that Pop uses.
                    m_ParticleSystem = GetComponentInChildren<ParticleSystem>();
                }
                return m_ParticleSystem;
            }
        }
        [NonSerialized] protected ParticleSystem m_ParticleSystem;

        protected MeshRenderer MeshRenderer
        {
            get
            {
                m_MeshRenderer = m_MeshRenderer ?? GetComponent<MeshRenderer>();
                return m_MeshRenderer;
            }
        }
        [NonSerialized] protected MeshRenderer m_MeshRenderer;

        protected BallPool BallPool
        {
            get
            {
                if(m_BallPool == null)
                {
                    // Climbs to the nearest Artboard ancestor and searches its children. If there
                    // is no Artboard above the ball, GetComponentInParent yields null and reading
                    // Transform throws.
                    var artboard = Transform.GetComponentInParent<Artboard>().Transform;
                    m_BallPool = artboard.GetComponentInChildren<BallPool>();
                }
                return m_BallPool;
            }
        }
        [NonSerialized] protected BallPool m_BallPool;

        protected AudioPlayer[] AudioPlayerInstances
        {
            get
            {
                // Re-queried on every read, unlike the other getters; the field only keeps the
                // latest result.
                m_AudioPlayerInstances = AudioManager.Instance.Transform.GetComponentsInChildren<AudioPlayer>();
                return m_AudioPlayerInstances;
            }
        }
        [NonSerialized] protected AudioPlayer[] m_AudioPlayerInstances;

        protected Outro Outro
        {
            get
            {
                // Outro, Intro, Edges, Hint and PopParticlesController are all looked up under the
                // ball's grandparent, so the ball must sit two levels below that shared object.
                m_Outro = m_Outro ?? Transform.parent.parent.GetComponentInChildren<Outro>();
                return m_Outro;
            }
        }
        [NonSerialized] protected Outro m_Outro;

        protected Intro Intro
        {
            get
            {
                m_Intro = m_Intro ?? Transform.parent.parent.GetComponentInChildren<Intro>();
                return m_Intro;
            }
        }
        [NonSerialized] protected Intro m_Intro;

        protected TouchCanvas TouchCanvas
        {
            get
            {
                // TouchCanvas is searched from the hierarchy root instead of the grandparent.
                m_TouchCanvas = m_TouchCanvas ?? Transform.root.GetComponentInChildren<TouchCanvas>();
                return m_TouchCanvas;
            }
        }
        [NonSerialized] protected TouchCanvas m_TouchCanvas;

        protected EdgeBuilder[] Edges
        {
            get
            {
                m_Edges = m_Edges ?? Transform.parent.parent.GetComponentsInChildren<EdgeBuilder>();
                return m_Edges;
            }
        }
        [NonSerialized] protected EdgeBuilder[] m_Edges;

        protected Transform TopEdge 
        {
            get
            {
                // Scans every edge and keeps the last one of type Top. If none matches, the field
                // stays null and the scan repeats on the next read; the other three edges work the
                // same way.
                if (m_TopEdge == null)
                {
                    foreach (var edge in Edges)
                    {
                        m_TopEdge = edge.m_Type == EdgeBuilder.EdgeType.Top ? edge.Transform : m_TopEdge;
                    }
                }
                return m_TopEdge;
            }
        }
        [NonSerialized] protected Transform m_TopEdge;

        protected Transform BottomEdge 
        {
            get
            {
                if (m_BottomEdge == null)
                {
                    foreach (var edge in Edges)
                    {
                        m_BottomEdge = edge.m_Type == EdgeBuilder.EdgeType.Bottom ? edge.Transform : m_BottomEdge;
                    }
                }
                return m_BottomEdge;
            }
        }
        [NonSerialized] protected Transform m_BottomEdge;

        protected Transform RightEdge 
        {
            get
            {
                if (m_RightEdge == null)
                {
                    foreach (var edge in Edges)
                    {
                        m_RightEdge = edge.m_Type == EdgeBuilder.EdgeType.Right ? edge.Transform : m_RightEdge;
                    }
                }
                return m_RightEdge;
            }
        }
        [NonSerialized] protected Transform m_RightEdge;

        protected Transform LeftEdge 
        {
            get
            {
                if (m_LeftEdge == null)
                {
                    foreach (var edge in Edges)
                    {
                        m_LeftEdge = edge.m_Type == EdgeBuilder.EdgeType.Left ? edge.Transform : m_LeftEdge;
                    }
                }
                return m_LeftEdge;
            }
        }
        [NonSerialized] protected Transform m_LeftEdge;

        protected float InitialMass { get; set; }

        protected Hint Hint
        {
            get
            {
                m_Hint = m_Hint ?? Transform.parent.parent.GetComponentInChildren<Hint>();
                return m_Hint;
            }
        }
        [NonSerialized] protected Hint m_Hint;

        protected PopParticlesController PopParticlesController
        {
            get
            {
                m_PopParticlesController = m_PopParticlesController ?? Transform.parent.parent.GetComponentInChildren<PopParticlesController>();
                return m_PopParticlesController;
            }
        }
        [NonSerialized] protected PopParticlesController m_PopParticlesController;

        /// <summary>
        /// Drives the rigidbody so that, within one fixed step, its velocity becomes half the
        /// offset to the touch per step. Subtracting the current velocity and multiplying by mass /
        /// fixedDeltaTime gives a force whose one-step velocity change is exactly that difference.
        /// Example: an offset of (1, 0), fixedDeltaTime 0.02 and a ball at rest give a target of
        /// (25, 0). With mass 5 the force is 6250, and 6250 × 0.02 / 5 = 25.
        /// </summary>
        protected void Drag()
        {
            var gain = 0.5f;
            // World position of the ball's local origin.
            var cachedPos = Transform.TransformPoint(Vector2.zero);
            var touchPos = CameraUtils.TouchToWorldPoint(Touch, Transform, Camera);
            var touchPosGainVector = (Vector2)(touchPos - cachedPos);
            var velocityToAdd = (touchPosGainVector * gain) / Time.fixedDeltaTime;
            // The casts drop z, so only x and y are steered.
            var differencedVelocity = velocityToAdd - (Vector2)RigidBody.velocity;
            var forceToAdd = (RigidBody.mass * differencedVelocity) / Time.fixedDeltaTime;
            // The force is applied at the ball's own position, so it adds no spin.
            RigidBody.AddForceAtPosition(forceToAdd, Transform.position);
        }
        
        /// <summary>
        /// How far the touch moved since the previous sample decides the highlight. A nearly still
        /// touch, below 15, starts the grow when no intro or outro is playing, this ball is the
        /// first entry in DraggingBalls and the highlight is Waiting. Moving faster than 15 while
        /// growing shrinks the highlight back. A movement of exactly 15 changes nothing.
        /// </summary>
        protected void UpdateHighlight()
        {
            var minVelocity = 15f;
            var velocity = (Touch.Position - Touch.PreviousPosition).magnitude;
            if(Outro.IsPlaying == false && Intro.IsPlaying == false && TouchCanvas.DraggingBalls[0] == this &&
                Highlight.State == Highlight.HighlightState.Waiting && velocity < minVelocity)
            {
                Highlight.StartGrow();
            }
            if(Highlight.State == Highlight.HighlightState.Growing && velocity > minVelocity)
            {
                Highlight.StartShrink();
            }
            
        }
        
        /// <summary>
        /// Caps speed at 25 only for balls that are not dragged, so a drag can move a ball faster.
        /// For example, a velocity of (30, 40, 0), magnitude 50, becomes (15, 20, 0).
        /// </summary>
        protected void LimitVelocity()
        {
            var max = 25f;
            if(Touch == null)
            {
                var vel = RigidBody.velocity;
                RigidBody.velocity = Vector3.ClampMagnitude(vel, max);
            }
        }
        
        /// <summary>
        /// The bounds are the edge positions inset by the radius, and each axis is checked on its
        /// own. A ball is corrected only after it overshoots a bound by more than 0.5, and is then
        /// placed 0.125 inside that bound. Example: a top edge at y 5 with radius 1 gives topBound
        /// 4. A ball at y 4.6 exceeds 4.5 and moves to 3.875, while a ball at 4.4 is left alone.
        /// Velocity is not changed.
        /// </summary>
        protected void ContainBall()
        {
            var topBound = TopEdge.position.y - Radius;
            var bottomBound = BottomEdge.position.y + Radius;
            var rightBound = RightEdge.position.x - Radius;
            var leftBound = LeftEdge.position.x + Radius;
            var currentPos = Transform.position;
            var newPos = currentPos;
            var allowance = 0.5f;
            if (currentPos.y > topBound + allowance)
            {
                newPos = new Vector3(newPos.x, topBound - (allowance/4f), newPos.z);
            }
            if (currentPos.y < bottomBound - allowance)
            {
                newPos = new Vector3(newPos.x, bottomBound + (allowance/4f), newPos.z);
            }
            if (currentPos.x > rightBound + allowance)
            {
                newPos = new Vector3(rightBound - (allowance/4f), newPos.y, newPos.z);
            }
            if (currentPos.x < leftBound - allowance)
            {
                newPos = new Vector3(leftBound + (allowance/4f), newPos.y, newPos.z);
            }
            Transform.position = (currentPos == newPos ? currentPos : newPos);
        }
    }
}
