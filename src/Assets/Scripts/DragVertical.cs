/*
 * Scrolls an object vertically by mouse drag and eases it toward a resting position each frame.
 * Drags, MoveToView and the first Update all go through AlignPosition, which clamps y against the
 * camera view and the collider and stores the target that Update eases toward.
 */
using UnityEngine;

public class DragVertical : MonoBehaviour {
	Vector3 settlePosition;
	bool settleSet;
	float mouseStartY;
	float dragStartY;

	protected void Update () {
		if (!settleSet)
			AlignPosition (transform.position);
		// ease toward where the list should settle
		float t = Mathf.Min (1f, 12f * Time.deltaTime);
		// At 60 frames a second t is 0.2, so a fifth of the remaining gap closes each frame; Min
		// stops a long frame from overshooting.
		transform.position = transform.position + (settlePosition - transform.position) * t;

		if (Input.GetKeyDown (KeyCode.UpArrow))
			SelectPreviousOnArrow ();
		if (Input.GetKeyDown (KeyCode.DownArrow))
			SelectNextOnArrow ();
	}

	public void OnMouseDown () {
		mouseStartY = Camera.main.ScreenToWorldPoint (Input.mousePosition).y;
		dragStartY = transform.position.y;
	}

	public void OnMouseDrag () {
		float mouseY = Camera.main.ScreenToWorldPoint (Input.mousePosition).y;
		transform.position = new Vector3 (transform.position.x, dragStartY + mouseY - mouseStartY, transform.position.z);
		// The object itself follows the mouse unclamped; only the stored target is clamped, so
		// Update pulls it back within range.
		AlignPosition (transform.position);
	}

	public virtual void SelectPreviousOnArrow () {
	}

	public virtual void SelectNextOnArrow () {
	}

	public bool IsInView (Vector3 point) {
		Camera cam = Camera.main;
		return point.y <= cam.transform.position.y + cam.orthographicSize &&
			point.y >= cam.transform.position.y - cam.orthographicSize;
	}

	// scrolls so that the point shows with half a row around it
	public void MoveToView (Vector3 point) {
		Camera cam = Camera.main;
		float top = cam.transform.position.y + cam.orthographicSize - 0.5f;
		float bottom = cam.transform.position.y - cam.orthographicSize + 0.5f;
		if (point.y <= top && point.y >= bottom)
			return;
		float shift = point.y > top ? top - point.y : bottom - point.y;
		AlignPosition (new Vector3 (transform.position.x, transform.position.y + shift, transform.position.z));
	}

	// the list stays within the span its collider covers against the visible height
	public void AlignPosition (Vector3 position) {
		BoxCollider2D box = GetComponent<BoxCollider2D> ();
		Camera cam = Camera.main;
		float viewTop = cam.transform.position.y + cam.orthographicSize;
		float viewBottom = cam.transform.position.y - cam.orthographicSize;
		float a = viewTop - box.center.y - box.size.y / 2;
		float b = viewBottom - box.center.y + box.size.y / 2;
		// Example: view y from -5 to 5, collider centre 0, height 20: a is -5, b is 5, so y stays
		// in [-5, 5]; Min and Max keep the range valid when the collider is shorter than the view.
		position.y = Mathf.Clamp (position.y, Mathf.Min (a, b), Mathf.Max (a, b));
		settlePosition = position;
		settleSet = true;
	}
}
