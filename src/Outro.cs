using System.Linq;
using UnityEngine;

namespace SoundBox {

    /// <summary>
    /// Plays a hatch outro at a popped ball's position: the egg, then a character chosen to differ
    /// from the ball's color.
    /// </summary>
    public class Outro : MonoBehaviour {

		public enum OutroCharacter {
			Fins1,
			Fins2,
			Harvey1,
			Harvey2,
			Jinja1,
			Jinja2,
			Robin1,
			Robin2
		}

        [SerializeField] protected OutroCharacter m_DebugCharacter;
        [SerializeField] protected bool m_DebugOn;

		[System.NonSerialized] protected Transform m_Transform;
		[System.NonSerialized] protected Egg m_Egg;
		[System.NonSerialized] protected OutroAppear m_OutroAppear;
		[System.NonSerialized] protected OutroExit m_OutroExit;
		[System.NonSerialized] protected Camera m_Camera;

		public Transform Transform { get {
			m_Transform = m_Transform ?? GetComponent<Transform>();
			return m_Transform;
		}}

		public bool IsPlaying { get; set; }

		public void StartOutro (BallSize size, Vector2 position, bool isFancy) {
			IsPlaying = true;

			// Set the position
			Transform.position = new Vector3(position.x, position.y, Transform.position.z);

			// Choose a random outro character based on color
			OutroCharacter outroCharacter = ChooseRandomOutroCharacter(size);

			// Set orientation
			SetOrientation(outroCharacter);

			// Play the egg using the size and whether its fancy or not to set the color
			Egg.Play(size, isFancy);

			// Reset both outro characters to their proper positions
			OutroAppear.Transform.localPosition = Vector2.zero;
			OutroExit.Transform.localPosition = Vector2.zero;

			// Have the outro appear character play
			OutroAppear.Play(outroCharacter);
		}

		protected void Awake () {
            // Make sure its hidden/not playing
            IsPlaying = false;

			// Scale
			Transform.localScale = Vector3.one * Game.Instance.ScaleMod.Value;
		}

		protected Egg Egg { get {
			m_Egg = m_Egg ?? Transform.GetComponentInChildren<Egg>();
			return m_Egg;
		}}

		protected OutroAppear OutroAppear { get {
			m_OutroAppear = m_OutroAppear ?? Transform.GetComponentInChildren<OutroAppear>();
			return m_OutroAppear;
		}}

		protected OutroExit OutroExit { get {
			m_OutroExit = m_OutroExit ?? Transform.GetComponentInChildren<OutroExit>();
			return m_OutroExit;
		}}
		
		protected Camera Camera { get {
			m_Camera = m_Camera ?? Transform.parent.GetComponentInChildren<Camera>();
			return m_Camera;
		}}

		protected OutroCharacter ChooseRandomOutroCharacter (BallSize size) {
            // Debug on/off
            if (m_DebugOn) {
                // The debug switch forces one character regardless of color.
                return m_DebugCharacter;
            }
            
			// Build a list of valid enum indexes
			System.Collections.Generic.List<int> validIndexes = new System.Collections.Generic.List<int>();
			int enumCount = System.Enum.GetNames(typeof(OutroCharacter)).Length;
			for (int idx = 0; idx < enumCount; idx++) {
				validIndexes.Add(idx);
			}

			// Remove the items that don't match the color
			switch(size) {
				case BallSize.Green: {
					validIndexes.Remove((int)OutroCharacter.Fins1);
					validIndexes.Remove((int)OutroCharacter.Fins2);
                    break;
				}
				case BallSize.Brown: {
					validIndexes.Remove((int)OutroCharacter.Harvey1);
					validIndexes.Remove((int)OutroCharacter.Harvey2);
                    break;
				}
				case BallSize.Orange: {
					validIndexes.Remove((int)OutroCharacter.Jinja1);
					validIndexes.Remove((int)OutroCharacter.Jinja2);
                    break;
				}
				case BallSize.Red:
				case BallSize.Pink: {
					validIndexes.Remove((int)OutroCharacter.Robin1);
					validIndexes.Remove((int)OutroCharacter.Robin2);
					break;
				}
			}
			
			// Use the remaining enums
			int randomIndex = Random.Range(0, validIndexes.Count);
			OutroCharacter outroCharacter = (OutroCharacter)validIndexes[randomIndex];
			return outroCharacter;
		}

		protected void SetOrientation (OutroCharacter outroCharacter) {
			// A character listed below faces the other way by a 180-degree turn about y when the
			// outro starts left of the camera center.
			bool startOnLeftSide = Transform.position.x < Camera.transform.position.x;

			// Left/Right descriptions so we dont get confused
			bool flipOnRightSide = 
				outroCharacter == OutroCharacter.Robin1 ||
				outroCharacter == OutroCharacter.Robin2 || 
				outroCharacter == OutroCharacter.Harvey1 ||
				outroCharacter == OutroCharacter.Harvey2;

			if (flipOnRightSide && startOnLeftSide) {
				Transform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
			}
			else {
				Transform.rotation = Quaternion.identity;
			}
		}

	} // class Outro

} // namespace SoundBox
