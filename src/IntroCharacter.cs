/*
 * Drives one intro character. As the MeshAnimator observer, it spawns a ball of m_Size at its
 * DropMarker once the animation reaches m_DropFrame. When the animation stops, it clears the
 * parent Intro's IsPlaying flag and deactivates itself. IsDropped latches, so each instance drops
 * at most one ball even though jump callbacks keep arriving past the drop frame.
 */
using UnityEngine;
using SagoMesh;

namespace SoundBox {

	public class IntroCharacter : MonoBehaviour, IMeshAnimatorObserver {

		[SerializeField] protected int m_DropFrame;
		[SerializeField] protected BallSize m_Size;

		[System.NonSerialized] protected DropMarker m_DropMarker;
		[System.NonSerialized] protected TouchCanvas m_TouchCanvas;
		[System.NonSerialized] protected Transform m_Transform;
		[System.NonSerialized] protected GameSceneController m_GameSceneController;
		[System.NonSerialized] protected Intro m_Intro;

		public void OnMeshAnimatorJump (MeshAnimator animator) {
			// For some reason there is a weird bug where both fins will play twice. This is to make sure its only dropped once.
			if (!IsDropped && animator.CurrentIndex >= m_DropFrame) {
				DropBall();
				IsDropped = true;
			}
		}

		public void OnMeshAnimatorPlay (MeshAnimator animator) {
			// Nothing.
		}

		public void OnMeshAnimatorStop (MeshAnimator animator) {
            Intro.IsPlaying = false;
            gameObject.SetActive(false);
		}

		protected DropMarker DropMarker { get {
			m_DropMarker = m_DropMarker ?? GetComponentInChildren<DropMarker>();
			return m_DropMarker;
		}}

		protected TouchCanvas TouchCanvas { get {
			m_TouchCanvas = m_TouchCanvas ?? Transform.root.GetComponentInChildren<TouchCanvas>();
			return m_TouchCanvas;
		}}

		protected Transform Transform { get {
			m_Transform = m_Transform ?? GetComponent<Transform>();
			return m_Transform;
		}}

		protected GameSceneController GameSceneController { get {
			m_GameSceneController = (m_GameSceneController) ? m_GameSceneController : Transform.GetComponentInParent<GameSceneController>();
			return m_GameSceneController;
		}}

		protected Intro Intro { get {
			m_Intro = m_Intro ?? GetComponentInParent<Intro>();
			return m_Intro;
		}}
		
		protected bool IsDropped { get; set; }

		protected void DropBall () {
			// Spawns through the TouchCanvas found under the hierarchy root, at the marker's world
			// position.
			TouchCanvas.SpawnBall(DropMarker.transform.position, m_Size);
		}
		
	} // class IntroCharacter

} // namespace SoundBox
