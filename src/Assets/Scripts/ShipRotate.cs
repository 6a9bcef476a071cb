/*
 * A click flips the ship's Horizontal flag and turns it 90°; mouse events pass to the ship.
 */
using UnityEngine;

public class ShipRotate : MonoBehaviour {
	public ShipShip ship;

	void OnMouseDown() {
		ship.Horizontal = !ship.Horizontal;
		ship.transform.Rotate(new Vector3(0,0,90));
		ship.OnMouseDown();
	}
	void OnMouseDrag() {
		ship.OnMouseDrag();
	}
	void OnMouseUp() {
		ship.OnMouseUp();
	}
}
