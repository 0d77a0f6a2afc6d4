/*
 * Scrolls two side-by-side UI clouds endlessly in one direction. Start derives a speed that covers
 * both widths once per duration and lays the clouds edge to edge. Each frame Update shifts both
 * clouds, and a cloud that has moved a full partner width out is placed directly behind its
 * partner, so the pair loops without a gap.
 */
using UnityEngine;

public class Clouds : MonoBehaviour {
	public enum Direction {
		Left,
		Right
	}

	public UIWidget cloudLeft;
	public UIWidget cloudRight;
	public Direction direction;
	public float duration = 5f;
	/// <summary>
	/// Setting this false freezes the clouds in place; this field hides the inherited enabled
	/// property, so Update is still called.
	/// </summary>
	[HideInInspector] public bool enabled = true;
	private float elapsedTime;
	private float distance;
	private float speed;

	// Use this for initialization
	void Start () {
		distance = cloudLeft.width + cloudRight.width;
		// Example: two 400-wide clouds over 5 seconds move at 160 units per second.
		speed = distance / duration;
		ResetPosition();
	}
	
	// Update is called once per frame
	void Update () {
		if(!enabled){
			return;
		}

		// Both clouds move toward the direction set: +x for Right, -x for Left.
		float amount = speed * Time.deltaTime * (direction == Direction.Left ? -1 : 1);

		Vector3 origCloudLeft = cloudLeft.transform.localPosition;
		cloudLeft.transform.localPosition = new Vector3(origCloudLeft.x + amount, origCloudLeft.y, origCloudLeft.z);

		Vector3 origCloudRight = cloudRight.transform.localPosition;
		cloudRight.transform.localPosition = new Vector3(origCloudRight.x + amount, origCloudRight.y, origCloudRight.z);

		switch(direction){
		case Direction.Left:
			// Mirrors Right: a cloud past the other's width is placed directly after its partner.
			if(origCloudLeft.x <= -cloudRight.width){
				cloudLeft.transform.localPosition = new Vector3(cloudRight.width + origCloudRight.x + amount, 0, 0);
			}
			if(origCloudRight.x <= -cloudLeft.width){
				cloudRight.transform.localPosition = new Vector3(cloudLeft.width + origCloudLeft.x + amount, 0, 0);
			}
			break;
		case Direction.Right:
			// Tests use positions from before this frame's move, and the new spot adds amount to
			// the partner's old x, so the gap stays closed; y and z are reset to 0.
			if(origCloudRight.x >= cloudLeft.width){
				cloudRight.transform.localPosition = new Vector3(-cloudLeft.width + origCloudLeft.x + amount, 0, 0);
			}
			if(origCloudLeft.x >= cloudRight.width){
				cloudLeft.transform.localPosition = new Vector3(-cloudRight.width + origCloudRight.x + amount, 0, 0);
			}
			break;
		}
	}

	/// <summary>
	/// Right starts with the left cloud trailing at minus its partner's width; Left starts with the
	/// right cloud at plus the left cloud's width.
	/// </summary>
	private void ResetPosition(){
		Vector3 origCloudLeft = cloudLeft.transform.localPosition;
		Vector3 origCloudRight = cloudRight.transform.localPosition;
		switch(direction){
		case Direction.Left:
			cloudLeft.transform.localPosition = Vector3.zero;
			cloudRight.transform.localPosition = new Vector3(cloudLeft.width,0,0);
			break;
		case Direction.Right:
			cloudLeft.transform.localPosition = new Vector3(-cloudRight.width,0,0);
			cloudRight.transform.localPosition = Vector3.zero;
			break;
		}
	}
}
