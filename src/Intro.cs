/*
 * On Awake, picks one intro prefab at random, spawns it scaled by the game's scale factor as a
 * child named Animation, and sets IsPlaying; the intro's character clears the flag when its
 * animation stops.
 */
using UnityEngine;

namespace SoundBox {
	public class Intro : MonoBehaviour {
	
		[SerializeField] protected GameObject[] m_Intros;
		[System.NonSerialized] protected Transform m_Transform;

		public bool IsPlaying { get; set; }

		private void Awake () {
			// Randomly choose one
			int randomIntro = Random.Range(0, m_Intros.Length);
			GameObject introPrefab = m_Intros[randomIntro];
			GameObject intro = Instantiate(introPrefab, Transform.position, Quaternion.identity);
            intro.transform.localScale = intro.transform.localScale * Game.Instance.ScaleMod.Value;
			intro.transform.parent = Transform;
			intro.name = "Animation";

			// Start playing the animation
			IsPlaying = true;
		}

		protected Transform Transform { get {
			m_Transform = m_Transform ?? GetComponent<Transform>();
			return m_Transform;
		}}
		
	} // class Intro

} // namespace SoundBox
