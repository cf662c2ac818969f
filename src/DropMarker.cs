/*
 * Empty marker component; IntroCharacter spawns its intro ball at this object's position.
 */
using UnityEngine;

namespace SoundBox {

	public class DropMarker : MonoBehaviour {

	}

} // namespace SoundBox
