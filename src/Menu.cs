/*
 * Runs the main menu's button selection from SagoTouch input. While no button is touched, a
 * coroutine highlights the buttons one after another every 2 seconds. A single finger landing on a
 * button ends that cycle and makes the button active. Lifting that finger over the same button
 * calls MenuSceneController.StartGame and switches off the touch dispatcher. Lifting it elsewhere,
 * or putting down more fingers, drops the selection. The dispatcher is registered in OnEnable and
 * removed in OnDisable, so touches arrive only while the menu is enabled.
 */
using System;
using System.Collections;
using UnityEngine;
using SagoTouch;
using Touch = SagoTouch.Touch;

namespace SoundBox
{
    public class Menu : MonoBehaviour, IMultiTouchObserver
    {
        [SerializeField] protected MenuButton[] m_Buttons;
        
        [System.NonSerialized]
        protected Transform m_Transform;
        
        [System.NonSerialized]
        protected Transform m_Camera;
        
        [System.NonSerialized]
        protected MenuSceneController m_MenuSceneController;

        public bool IsAnimating { get; set; }

        public void OnTouchesBegan(Touch[] touches)
        {
            TouchCheck(touches);
        }
        
        public void OnTouchesMoved(Touch[] touches)
        {
            TouchCheck(touches);
        }
        
        public void OnTouchesEnded(Touch[] touches)
        {
            // A selection counts only while exactly one finger is down; ColliderCheck works out
            // whether that finger lifted over the active button or somewhere else.
            if (ActiveButton != null && SagoTouch.TouchDispatcher.Instance.TouchCount == 1)
            {
                var touchingButton = ColliderCheck(touches[0]);
                
                if (touchingButton == ActiveButton)
                {
                    MenuSceneController.StartGame(ActiveButton.m_Type);
                    TransitioningToNextScene = true;
                    // No further touches reach the menu after this, and TransitioningToNextScene
                    // makes OnTouchesCancelled leave the chosen button animated.
                    SagoTouch.TouchDispatcher.Instance.gameObject.SetActive(false);
                }
                else
                {
                    ActiveButton.StopAnimation();
                    ActiveButton = null;
                }
            }
            
            // More than one finger on the screen drops the selection, whatever the fingers are
            // over.
            if (ActiveButton != null && SagoTouch.TouchDispatcher.Instance.TouchCount > 1)
            {
                ActiveButton.StopAnimation();
                ActiveButton = null;
            }
        }
        
        public void OnTouchesCancelled(Touch[] touches)
        {
            if (!TransitioningToNextScene && ActiveButton != null)
            {
                ActiveButton.StopAnimation();
                ActiveButton = null;
            }
        }

        private void Awake()
        {
            // IsAnimating marks the attract cycle as running; StopMenuAnimation checks it so that
            // the other buttons are stopped only once.
            StartCoroutine(AnimateMenu());
            IsAnimating = true;
        }

        protected void OnEnable()
        {
            // If no dispatcher exists when the menu is enabled, it is never registered and gets no
            // touches.
            if (SagoTouch.TouchDispatcher.Instance != null)
            {
                SagoTouch.TouchDispatcher.Instance.Add(this, 0);
            }
        }
        
        protected void OnDisable()
        {
            if (SagoTouch.TouchDispatcher.Instance != null)
            {
                SagoTouch.TouchDispatcher.Instance.Remove(this);
            }
        }

        protected Transform Transform 
        {
            get
            {
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }

        protected Transform Camera
        {
            get
            {
                m_Camera = m_Camera ?? SagoTouch.CameraUtils.FindRootCamera(Transform).transform;
                return m_Camera;
            }
        }
        
        protected MenuButton ActiveButton { get; set; }
        
        protected MenuSceneController MenuSceneController
        {
            get
            {
                m_MenuSceneController = m_MenuSceneController ?? GetComponentInParent<MenuSceneController>();
                return m_MenuSceneController;
            }
        }

        protected bool TransitioningToNextScene { get; set; }
        
        /// <summary>
        /// Cycles forever: after each 2 second wait it starts the next button and stops the
        /// previous one. With 3 buttons the index runs 0, 1, 2, 0 and so on. Only StopAllCoroutines
        /// in TouchCheck ends it, and nothing in Menu starts it again.
        /// </summary>
        protected IEnumerator AnimateMenu()
        {
			float delay = 2f;
			int currentIndex = 0;
            MenuButton previousButton = null;
			
			while (true)
			{
				yield return new WaitForSeconds(delay);
                
                var currentButton = m_Buttons[currentIndex];
                currentButton.StartAnimation();
                
                if (previousButton != null)
                {
                    previousButton.StopAnimation();
                }
                
                previousButton = currentButton;
				currentIndex = (currentIndex == m_Buttons.Length - 1) ? 0 : currentIndex + 1;
			}
        }

        protected MenuButton ColliderCheck(Touch touch)
        {
            Vector2 raycastPoint = SagoTouch.CameraUtils.TouchToWorldPoint(touch, Camera);
            // A linecast from a point to that same point works as a point test against 2D
            // colliders; the result is the MenuButton on the hit object, or null when nothing is
            // hit or the hit object has no MenuButton.
            RaycastHit2D hit2D = Physics2D.Linecast(raycastPoint, raycastPoint);

            if (hit2D.collider != null)
            {
                return hit2D.transform.GetComponent<MenuButton>();
            }

            return null;
        }

        /// <summary>
        /// Stops every button except the one being touched. Nothing here sets IsAnimating back to
        /// true, so this runs at most once per menu.
        /// </summary>
        protected void StopMenuAnimation(MenuButton exception)
        {
            if (IsAnimating)
            {
                foreach (var button in m_Buttons)
                {
                    if (button != exception)
                    {
                        button.StopAnimation();
                    }
                }

                IsAnimating = false;
            }
        }

        protected void TouchCheck(Touch[] touches)
        {
            if (SagoTouch.TouchDispatcher.Instance.TouchCount == 1)
            {
                var touchedButton = ColliderCheck(touches[0]);
                
                // Both conditions together mean ActiveButton is set and the finger has moved off
                // every button, so the selection is cleared.
                if (touchedButton != ActiveButton && touchedButton == null)
                {
                    ActiveButton.StopAnimation();
                    ActiveButton = null;
                }
                
                // The finger is on a different button: the attract cycle and the other buttons are
                // stopped, then the new button is started, which also plays one of its sounds.
                if (touchedButton != ActiveButton && touchedButton != null)
                {
                    StopAllCoroutines();
                    StopMenuAnimation(touchedButton);
                    
                    if (ActiveButton != null)
                    {
                        ActiveButton.StopAnimation();
                    }
                    
                    ActiveButton = touchedButton;
                    ActiveButton.StartAnimation();
                }
            }
        }
    }
}
