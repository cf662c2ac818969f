/*
 * Holds the ball prefabs and the one picked in the menu, and survives scene loads.
 */
using UnityEngine;

namespace SoundBox
{
	public class AudioSelection : MonoBehaviour
	{
		[SerializeField] public GameObject[] m_BallPrefabs;
		[SerializeField] public GameObject m_Selected;

		private void Start()
		{
			DontDestroyOnLoad(this.gameObject);
		}
	}
}
