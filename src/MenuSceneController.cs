/*
 * Stores the ball prefab that matches the tapped button's sound type on the AudioSelection object
 * that survives scene loads. It then waits until the scene navigator is ready and moves to the
 * next scene with two half-second fades.
 */
using System.Collections;
using UnityEngine;
using SagoNavigation;

namespace SoundBox
{
    public class MenuSceneController : SagoApp.BaseSceneController
    {
        protected AudioSelection m_AudioSelection;
        
        public void StartGame(MenuButton.SoundType type)
        {
            // The enum value is used as an index, so m_BallPrefabs must follow SoundType's order,
            // from Xylophone at 0 to Chimes at 8.
            AudioSelection.m_Selected = AudioSelection.m_BallPrefabs[(int)type];
            StartCoroutine(TryNavigatingToNextScene ());
        }

        protected override void Start()
        {
            base.Start(); 
        }

        protected AudioSelection AudioSelection
        {
            get
            {
                // The object is found by type among the loaded objects and cached after the first
                // lookup.
                m_AudioSelection = m_AudioSelection ?? FindObjectOfType<AudioSelection>();
                return m_AudioSelection;
            }
        }

        protected IEnumerator TryNavigatingToNextScene()
        {
            while (true)
            {
                // Checks every 0.1 s until the navigator is ready, then navigates once and ends
                // the coroutine.
                if (!SceneNavigator.Instance.IsReady)
                {
		            yield return new WaitForSeconds(.1f);
                }
                else
                {
                    FadeTransition transitionOut = FadeTransition.Create();
                    transitionOut.Duration = .5f;
                    transitionOut.Direction = SceneTransition.Directions.In;
                    
                    FadeTransition transitionIn = FadeTransition.Create();
                    transitionIn.Duration = .5f;
                    transitionIn.Direction = SceneTransition.Directions.Out;
                    
                    NavigateToScene(NextScene, transitionOut, transitionIn);
                    break;
                }
            }
        }
    }
}
