/*
 * Handles one draggable ship on a placement board and tracks the board cells it occupies. Pressing
 * the ship frees its cells, dragging moves it with the pointer, and releasing calls Align. Align
 * snaps the ship to the nearest cell, and Settle then claims the cells or the ship returns to its
 * default spot. ShipGame holds the shared cell grid and the rotate button and refreshes the red
 * cells. The methods from IsDestroyed onward read cell colours to tell whether the ship is hit or
 * fully sunk.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShipShip : MonoBehaviour {
	public bool Horizontal;
	public ShipGame game;
	public int boardId;
	public Sprite Normal, Sunk;
	public Vector3 defPosition;
	public bool defHoriz;

	public List<ShipField> Fields = new List<ShipField>();
	private Vector3 screenPoint;
	private Vector3 offset;

	/// <summary>
	/// Length in cells is the truncated collider width plus one, so a collider 2.9 wide gives 3.
	/// </summary>
	public int Size {
		get {
			return (int)GetComponent<BoxCollider2D> ().size.x + 1;
		}
	}

	/// <summary>
	/// Coroutine that plays the Float animation after the given delay in seconds.
	/// </summary>
	public IEnumerator WaitFloat(float time) {
		yield return new WaitForSeconds(time);
		GetComponent<Animator> ().Play ("Float");
	}

	public void OnMouseDown() {
		if (!game.ReadyMe && game.GameOn) {
			GetComponent<SpriteRenderer> ().sortingLayerName = "Top";
			game.RotateButton.GetComponent<SpriteRenderer> ().enabled = false;
			screenPoint = Camera.main.WorldToScreenPoint (transform.position);
			// Keeps the gap between the grab point and the ship's centre, so the ship does not
			// jump to the pointer while dragged.
			offset = transform.position - Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
			PutMeUp ();
			GetComponent<Animator> ().Play ("Smaller");
		}
	}

	public void OnMouseDrag() {
		if (!game.ReadyMe && game.GameOn) {
			Vector3 curScreenPoint = new Vector3 (Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
			transform.position = Camera.main.ScreenToWorldPoint (curScreenPoint) + offset;
		}
	}

	public void Reset(bool animate) {
		transform.position = defPosition;
		// The sprite is turned 90 degrees only when its orientation differs from the default, so
		// repeated resets never over-rotate it.
		if (Horizontal != defHoriz) {
			Horizontal = defHoriz;
			transform.Rotate (new Vector3 (0, 0, 90));
		}
		if (animate) {
			GetComponent<Animator> ().Play ("Float");
		}
	}

	public void OnMouseUp() {
		if (!game.ReadyMe && game.GameOn) {
			GetComponent<SpriteRenderer>().sortingLayerName = "Accessories";
			if (Align()) {
				GetComponent<Animator> ().Play ("SmallerBack");
				if (GameMusic.SoundOn == 1) {
					GetComponent<AudioSource> ().Play ();
				}
			} else {
				Reset (true);
			}
			// A one-cell ship looks the same either way, so the rotate button is hidden for it.
			if (Size > 1) {
				game.RotateButton.gameObject.SetActive (true);
				game.RotateButton.GetComponent<SpriteRenderer> ().enabled = true;
				game.RotateButton.ship = this;
				if (Horizontal) {
					game.RotateButton.transform.position = transform.position + new Vector3 (0f, 0.5f, -0.5f);
				} else {
					game.RotateButton.transform.position = transform.position + new Vector3 (0.5f, 0f, -0.5f);
				}
			} else {
				game.RotateButton.gameObject.SetActive (false);
			}
			game.CheckAllOnBoard ();
		}
	}

	public bool InaBoard() {
		bool isInaBoard = true;
		// The board collider sits on the ship's grandparent, so this needs that hierarchy.
		BoxCollider2D board = transform.parent.parent.GetComponent<BoxCollider2D> ();
		BoxCollider2D ship = GetComponent<BoxCollider2D>();

		//Chech if on corners are in board
		for (int i = -1; i <= 1; i+=2) {
			for (int j = -1; j <= 1; j+=2) {
				Vector2 point;
				if (Horizontal) {
					point = new Vector2 (transform.position.x + i * ship.size.x / 2.0f, transform.position.y + j * ship.size.y / 2.0f);
				} else {
					// For a vertical ship the collider is rotated, so its length runs along y and
					// its width along x.
					point = new Vector2 (transform.position.x + j * ship.size.y / 2.0f, transform.position.y + i * ship.size.x / 2.0f);
				}
				if (!board.OverlapPoint (point)) {
					isInaBoard = false;
				}
			}
		}

		return isInaBoard;
	}

	public bool CollidesBoard() {
		BoxCollider2D board = transform.parent.parent.GetComponent<BoxCollider2D> ();
		BoxCollider2D ship = GetComponent<BoxCollider2D>();

		return board.bounds.Intersects(ship.bounds);
	}

	public void ClearMyFields() {
		foreach (ShipField field in Fields) {
			field.Color = ShipField.PieceColor.None;
		}
		Fields.Clear ();
	}

	void PutMeUp() {
		ClearMyFields ();

		game.UpdateRed (boardId);
	}

	public bool Align() {
		if (!InaBoard()) {
			return false;
		}

		Vector3 offset = Vector3.zero;
		// An even-length ship has no middle cell, so its centre is shifted about half a cell along
		// its length before the nearest cell is chosen.
		if (Size % 2 == 0) {
			if (Horizontal) {
				offset = new Vector3 (0.4435f, 0f, 0f);
			} else {
				offset = new Vector3 (0f, 0.4435f, 0f);
			}
		}
		float minDist = float.MaxValue;
		int row = -1;
		int col = -1;
		for (int i = 0; i < ShipGame.BOARD_SIZE; i++) {
			for (int j = 0; j < ShipGame.BOARD_SIZE; j++) {
				// Minimised when the ship's position equals the cell plus the offset, so the ship
				// is later placed at exactly that point.
				float distance = (game._board [boardId, i, j].transform.position - transform.position + offset).magnitude;
				if (distance < minDist) {
					minDist = distance;
					row = i;
					col = j;
				}
			}
		}

		transform.position = game._board [boardId, row, col].transform.position + offset + new Vector3 (0f, 0f, -0.5f);

		// Checked again after snapping, because the snap can push an end of the ship off the
		// board.
		return InaBoard () && Settle (row, col);
	}

	bool Settle(int row, int col) {
		int size = Size;
		int HorizontalRow = 0;
		int VerticalRow = 0;
		if (Horizontal) {
			HorizontalRow = 1;
		} else {
			VerticalRow = 1;
		}

		// Fields must be empty here, since PutMeUp cleared it. Cells are taken from the anchor
		// cell at +1, then -1, then +2 along the ship, so a horizontal ship of size 4 at (r, c)
		// takes columns c, c+1, c-1 and c+2.
		Fields.Add (game._board [boardId, row, col]);

		bool free = true;
		if (size > 1) {
			Fields.Add (game._board [boardId, row - VerticalRow, col + HorizontalRow]);
		}
		if (size > 2) {
			Fields.Add (game._board [boardId, row + VerticalRow, col - HorizontalRow]);
		}
		if (size > 3) {
			Fields.Add (game._board [boardId, row - 2 * VerticalRow, col + 2 * HorizontalRow]);
		}

		foreach (ShipField field in Fields) {
			// Red cells also block placement, along with cells already occupied.
			if (field.Color == ShipField.PieceColor.Occupied || field.Color == ShipField.PieceColor.Red) {
				free = false;
			}
		}

		if (free) {
			foreach (ShipField field in Fields) {
				field.Color = ShipField.PieceColor.Occupied;
			}

			game.UpdateRed (boardId);
		} else {
			// On failure no cell colour has been changed, so only the list is emptied.
			Fields.Clear ();
		}

		return free;
	}

	public void PlaceOnFields() {
		Vector3 center = Vector3.zero;
		for (int i = 0; i < Fields.Count; i++) {
			center += Fields [i].transform.position;
		}
		// With no fields this divides by zero and the position becomes NaN.
		center /= Fields.Count;
		transform.position = center;
	}

	/// <summary>
	/// An empty field list also counts as destroyed.
	/// </summary>
	public bool IsDestroyed() {
		foreach (ShipField field in Fields) {
			if (field.Color == ShipField.PieceColor.Occupied) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// True only for a destroyed ship with at least one cell not yet marked Sunk.
	/// </summary>
	public bool ShouldGoDown() {
		if (IsDestroyed ()) {
			foreach (ShipField field in Fields) {
				if (field.Color != ShipField.PieceColor.Sunk) {
					return true;
				}
			}
		}
		return false;
	}
}
