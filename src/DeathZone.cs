using UnityEngine;

/// <summary>
/// Removes any object that enters this trigger or collides with it.
/// </summary>
public class DeathZone : MonoBehaviour {

	void Start () {
	}
	
	void Update () {
	}
	
	protected void OnTriggerEnter2D(Collider2D other) {
		Destroy(other.gameObject);
	}

	protected void OnCollisionEnter2D(Collision2D other) {
		Destroy(other.gameObject);
	}
}
