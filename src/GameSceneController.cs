/*
 * Controls the game scene. Awake replaces the shared audio-player collections on Game.Instance,
 * destroys the active audio player objects under the AudioManager and wires up the home button.
 * Start enables touch dispatch and sets the frame rate from the device speed flag. Pressing home
 * starts a coroutine that polls until the scene navigator is ready and then fades to the next
 * scene.
 */
using UnityEngine;

namespace SoundBox {

	public class GameSceneController : SagoApp.BaseSceneController {

		[System.NonSerialized] protected SagoApp.HomeButton m_HomeButton;

		public SagoApp.HomeButton HomeButton { get {
			// Tests the object with Unity's boolean check instead of ??, so a destroyed button
			// counts as missing and is looked up again.
			m_HomeButton = (m_HomeButton) ? m_HomeButton : GetComponentInChildren<SagoApp.HomeButton>();
			return m_HomeButton;
		}}

		protected override void Awake () {
			base.Awake();

			Game.Instance.BallAudioPlayers = new System.Collections.Generic.Dictionary<BallSize, Game.AudioPlayerTimeStamped>();
			Game.Instance.PopAudioPlayers = new System.Collections.Generic.List<Game.AudioPlayerTimeStamped>();
			SagoAudio.AudioPlayer[] audioPlayers = SagoAudio.AudioManager.Instance.Transform.GetComponentsInChildren<SagoAudio.AudioPlayer>();
			foreach (SagoAudio.AudioPlayer audioPlayer in audioPlayers) {
				if (audioPlayer.gameObject.activeInHierarchy) {
					Destroy(audioPlayer.gameObject);
				}
			}

			HomeButton.Action = HomeAction;
		}

		protected override void Start () {
			base.Start();
			SagoTouch.TouchDispatcher.Instance.gameObject.SetActive(true);
			// Bump to 60 fps for larger/better devices
			Application.targetFrameRate = Game.Instance.IsSlowDevice ? 30 : 60;
		}

		protected void HomeAction () {
			StartCoroutine(TryNavigatingToNextScene());
		}

		protected System.Collections.IEnumerator TryNavigatingToNextScene () {
			while (true) {
				// Polls every 0.1 s; the loop ends only after one navigation request has been
				// issued.
				if (!SagoNavigation.SceneNavigator.Instance.IsReady) {
					yield return new WaitForSeconds(0.1f);
				}
				else {
					SagoNavigation.FadeTransition fadeIn = SagoNavigation.FadeTransition.Create();
					fadeIn.Duration = 0.5f;
					fadeIn.Direction = SagoNavigation.SceneTransition.Directions.In;
					SagoNavigation.FadeTransition fadeOut = SagoNavigation.FadeTransition.Create();
					fadeOut.Duration = 0.5f;
					fadeOut.Direction = SagoNavigation.SceneTransition.Directions.Out;
					NavigateToScene(NextScene, fadeIn, fadeOut, null, true);
					break;
				}
			}
		}

	} // class GameSceneController

} // namespace SoundBox
