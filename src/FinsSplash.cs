/*
 * Plays a one-shot splash animation at a given x position on the bottom edge of the camera view.
 * Play moves the object, unhides its renderer and starts the MeshAnimator, and the observer's stop
 * callback hides it again. The camera is found by searching from two levels up the hierarchy, so
 * this object must sit at least two levels below an object that holds a Camera.
 */
using UnityEngine;
using SagoMesh;
using SagoTouch;
using System.Linq.Expressions;

namespace SoundBox {
	public class FinsSplash : MonoBehaviour, IMeshAnimatorObserver {
		
		[System.NonSerialized] protected MeshAnimator m_MeshAnimator;
		[System.NonSerialized] protected MeshRenderer m_MeshRenderer;
		[System.NonSerialized] protected Transform m_Transform;
		[System.NonSerialized] protected Camera m_Camera;

		public void Play (float xPosition) {
			// Set position
			SetPosition(xPosition);

			// Unhide
			MeshRenderer.enabled = true;
			
			// Play the mesh animation
			MeshAnimator.Play();
		}

		public void OnMeshAnimatorJump (MeshAnimator animator) {
			// Nothing
		}

		public void OnMeshAnimatorPlay (MeshAnimator animator) {
			// Nothing
		}

		public void OnMeshAnimatorStop (MeshAnimator animator) {
			// Hide
			MeshRenderer.enabled = false;
		}

		protected MeshAnimator MeshAnimator { get {
			m_MeshAnimator = m_MeshAnimator ?? GetComponent<MeshAnimator>();
			return m_MeshAnimator;
		}}

		protected MeshRenderer MeshRenderer { get {
			m_MeshRenderer = m_MeshRenderer ?? GetComponentInChildren<MeshRenderer>();
			return m_MeshRenderer;
		}}

		protected Transform Transform { get {
			m_Transform = m_Transform ?? GetComponent<Transform>();
			return m_Transform;
		}}
		
		protected Camera Camera { get {
			m_Camera = m_Camera ?? Transform.parent.parent.GetComponentInChildren<Camera>();
			return m_Camera;
		}}
		
		protected void SetPosition (float xPosition) {
			// Get the height of the view area
			float width = Camera.orthographicSize * Screen.width / Screen.height;
			float height = width * Screen.height / Screen.width;
			height = Camera.transform.position.y - height;
			Transform.position = new Vector2(xPosition, height);
		}
		
	} // class FinsSplash

} // namespace SoundBox
