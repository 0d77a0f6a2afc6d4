using System;
using UnityEngine;

/// <summary>
/// Sits on the camera with a trigger box the size of the screen: reports monkeys entering and
/// leaving the view and, while enabled, scrolls the camera along x with a one-finger drag.
/// </summary>
public class CameraScroller : MonoBehaviour {
    public class ScreenVisibilityArgs : EventArgs {
        public Monkey monkey;

        public ScreenVisibilityArgs(Monkey monkey) {
            this.monkey = monkey;
        }
    }

    public event EventHandler<ScreenVisibilityArgs> OnMonkeyVisible;
    public event EventHandler<ScreenVisibilityArgs> OnMonkeyInvisible;

    public bool IsVisible(Collider2D collider) {
        return GetComponent<BoxCollider2D>().bounds.Intersects(collider.bounds);
    }

    void Update() {
        if (Input.touchCount == 1) {
            Vector3 position = transform.localPosition;
            transform.localPosition = new Vector3(position.x - Input.GetTouch(0).deltaPosition.x, position.y, position.z);
        }
    }

    void OnTriggerEnter2D(Collider2D other) {
        Monkey monkey = other.GetComponent<Monkey>();
        if (monkey != null && OnMonkeyVisible != null) {
            OnMonkeyVisible(this, new ScreenVisibilityArgs(monkey));
        }
    }

    void OnTriggerExit2D(Collider2D other) {
        Monkey monkey = other.GetComponent<Monkey>();
        if (monkey != null && OnMonkeyInvisible != null) {
            OnMonkeyInvisible(this, new ScreenVisibilityArgs(monkey));
        }
    }
}
