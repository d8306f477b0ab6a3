using UnityEngine;

public class Gyro : MonoBehaviour {

	public static bool UseGyro = SystemInfo.supportsGyroscope;
	public static float TiltOffset;
	public static bool InvertSwipe;
	public static float SwipeSensitivity;
	// Degrees that swipes have turned the view: x about the vertical, y about the horizontal
	public static Vector2 Swiped;

	public virtual void UpdateGyro () {
		transform.rotation = Quaternion.Euler(Swiped.y, Swiped.x, 0) * Quaternion.Euler(-TiltOffset, 0, 0) * Input.gyro.attitude;
	}
}
