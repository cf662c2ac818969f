/*
 * Shows a coloured egg that plays one mesh animation and then hides itself. Play unhides the
 * renderer, picks a material from the ball size and fancy flag, resets rotation and starts the
 * MeshAnimator. As the animator's observer, it plays the hatch sound when playback starts. When
 * playback stops, it hides the renderer and rewinds to frame 0 so the next Play starts from the
 * beginning. Components are looked up on first use and cached.
 */
using UnityEngine;
using SagoAudio;
using SagoMesh;

namespace SoundBox {

	public class Egg : MonoBehaviour, IMeshAnimatorObserver {

		[SerializeField] protected Material[] m_EggMaterials;
		[SerializeField] protected Material[] m_FancyEggMaterials;
		[SerializeField] protected AudioClip m_HatchSound;

        [System.NonSerialized] protected Transform m_Transform;
		[System.NonSerialized] protected MeshAnimator m_MeshAnimator;
		[System.NonSerialized] protected MeshRenderer m_MeshRenderer;
		[System.NonSerialized] protected Ball m_Ball;

		public Transform Transform { get {
			m_Transform = m_Transform ?? GetComponent<Transform>();
			return m_Transform;
		}}

		public void Play (BallSize size, bool isFancy) {
			// Unhide
			MeshRenderer.enabled = true;

			// Set material
			SetMaterial(size, isFancy);

			// Reset rotation
			Transform.rotation = Quaternion.identity;

			// Play the falling animation
			MeshAnimator.Play();
		}
		
		public void OnMeshAnimatorJump (MeshAnimator animator) {
			// Nothing
		}

		public void OnMeshAnimatorPlay (MeshAnimator animator) {
			AudioManager.Instance.Play(m_HatchSound);
		}

		public void OnMeshAnimatorStop (MeshAnimator animator) {
			// Hide
			MeshRenderer.enabled = false;
			MeshAnimator.Jump(0);
		}

		protected MeshAnimator MeshAnimator { get {
			m_MeshAnimator = m_MeshAnimator ?? GetComponent<MeshAnimator>();
			return m_MeshAnimator;
		}}

		protected MeshRenderer MeshRenderer { get {
			m_MeshRenderer = m_MeshRenderer ?? GetComponentInChildren<MeshRenderer>();
			return m_MeshRenderer;
		}}

		protected Ball Ball { get {
			// Unlike the other getters, this one looks up the parent Ball again on every access
			// instead of caching it.
			m_Ball = Transform.GetComponentInParent<Ball>();
			return m_Ball;
		}}

		protected void SetMaterial (BallSize size, bool isFancy) {
			// The integer value of BallSize indexes both material arrays, so each array needs one
			// entry per BallSize value in enum order; for example, a size whose value is 2 uses
			// element 2.
			int mapIndex = (int)size;
			Material eggMaterial = (isFancy) ? m_FancyEggMaterials[mapIndex] : m_EggMaterials[mapIndex];
			MeshRenderer.material = eggMaterial;
		}

	} // class Egg

} // namespace SoundBox
