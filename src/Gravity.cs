/*
 * Sets Physics.gravity on every physics step from device tilt. On iPhone, and on Android devices
 * without a gyroscope, Start locks autorotation and picks axis signs from the current landscape
 * orientation, and FixedUpdate maps the accelerometer through them. On other devices Start enables
 * the gyro and its gravity vector is used directly. Both paths scale the result by 65.
 */
using UnityEngine;

namespace SoundBox {

	public class Gravity : MonoBehaviour {

		[System.NonSerialized] protected Vector2 Adjust = new Vector2(1.0f, 1.0f);

		private void Start () {
			if (!UseGyroscope) {
				Input.compensateSensors = false;

				Screen.autorotateToLandscapeLeft = false;
				Screen.autorotateToLandscapeRight =  false;
				Screen.autorotateToPortrait =  false;
				Screen.autorotateToPortraitUpsideDown =  false;

				if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.Landscape) {
					Adjust.x = 1.0f;
					Adjust.y = -1.0f;
				}
				else if (Screen.orientation == ScreenOrientation.LandscapeRight) {
					Adjust.x = -1.0f;
					Adjust.y = 1.0f;
				}
			}
			else {
				Input.gyro.enabled = true;
			}
		}

		private void FixedUpdate () {
			float multiplier = 65.0f;
			if (!UseGyroscope) {
				// Use the accelerometer, eg, for touch devices that don't have a gyro.
				Vector2 newGravity = new Vector2(Input.acceleration.y * Adjust.y, Input.acceleration.x * Adjust.x);
				newGravity *= multiplier;
				Physics.gravity = newGravity;
			}
			else {
				// Use the gyro's gravity vector
				Physics.gravity = Input.gyro.gravity * multiplier;
			}
		}

		private bool UseGyroscope { get {
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				return false;
			}
			else if (Application.platform == RuntimePlatform.Android) {
				return SystemInfo.supportsGyroscope;
			}
			return false;
		}}

	} // class Gravity

} // namespace SoundBox
