using UnityEngine;

public class TouchCamera : MonoBehaviour {
	Vector2 oldTouchVector;
	private float oldTouchDistance;

	private Vector2?[] oldTouchPositions = new Vector2?[2] {null, null};

	void Update(){
		if(Input.touchCount == 0){
			// No Touches
			oldTouchPositions[0] = null;
			oldTouchPositions[1] = null;
		} else if (Input.touchCount == 1){		//	If there is only one touch, that is a drag.
			// A new single-finger drag starts whenever the previous frame had no touch or had two
			// touches, so the camera does not jump.
			if(oldTouchPositions[0] == null || oldTouchPositions[1] != null){
				oldTouchPositions[0] = Input.GetTouch(0).position;
				oldTouchPositions[1] = null;
			} else {
				Vector2 newTouchPosition = Input.GetTouch(0).position;

				// Converts the pixel delta to world units. Half the visible height is
				// orthographicSize over pixelHeight pixels, hence the factor of 2.
				transform.position += transform.TransformDirection((Vector3)((oldTouchPositions[0] - newTouchPosition) * GetComponent<Camera>().orthographicSize / GetComponent<Camera>().pixelHeight*2f));

				oldTouchPositions[0] = newTouchPosition;
			}
		} else {
			// On the first frame with two touches, the code only records the baseline positions,
			// vector and distance.
			if(oldTouchPositions[1] == null){
				oldTouchPositions[0] = Input.GetTouch(0).position;
				oldTouchPositions[1] = Input.GetTouch(1).position;
				oldTouchVector = (Vector2)(oldTouchPositions[0] - oldTouchPositions[1]);
				oldTouchDistance = oldTouchVector.magnitude;
			} else {
			
				Vector2 screen = new Vector2(GetComponent<Camera>().pixelWidth, GetComponent<Camera>().pixelHeight);

				Vector2[] newTouchPositions = {
					Input.GetTouch(0).position,
					Input.GetTouch(1).position
				};
				Vector2 newTouchVector = newTouchPositions[0] - newTouchPositions[1];
				float newTouchDistance = newTouchVector.magnitude;

				// Moves the old midpoint to the screen centre before rotating and zooming, then
				// the last move brings the new midpoint back. This keeps the pinch anchored between
				// the fingers. The sum minus screen equals twice the offset from centre, which matches
				// dividing by screen.y rather than half of it.
				transform.position += transform.TransformDirection((Vector3)((oldTouchPositions[0] + oldTouchPositions[1] - screen) * GetComponent<Camera>().orthographicSize / screen.y));
				// The cross product over both lengths gives the sine of the angle between the
				// finger vectors. The clamp keeps Asin inside its domain, and dividing by Deg2Rad
				// converts radians to degrees.
				transform.localRotation *= Quaternion.Euler(new Vector3(0, 0, Mathf.Asin(Mathf.Clamp((oldTouchVector.y * newTouchVector.x - oldTouchVector.x * newTouchVector.y) / oldTouchDistance / newTouchDistance, -1, 1)) / Mathf.Deg2Rad));
				// Moving the fingers apart shrinks orthographicSize, which zooms in. Doubling the
				// spread halves the size.
				GetComponent<Camera>().orthographicSize *= oldTouchDistance / newTouchDistance;
				transform.position -= transform.TransformDirection((newTouchPositions[0] + newTouchPositions[1] - screen) * GetComponent<Camera>().orthographicSize / screen.y);

				oldTouchPositions[0] = newTouchPositions[0];
				oldTouchPositions[1] = newTouchPositions[1];
				oldTouchVector = newTouchVector;
				oldTouchDistance = newTouchDistance;
			}
		}
	}
} 
