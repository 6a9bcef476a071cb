/*
 * Handles pointer input on board index 1 of ships._board. Press and drag find the cell under the
 * cursor and keep it in piece, and show a crosshair over it while that cell is still None or
 * Occupied. Release fires at the kept cell through ships.OnPieceClicked. Input is only accepted on
 * the player's turn, once both sides are ready and the game is running, and piece is cleared on
 * every release.
 */
using UnityEngine;

public class ShipBoardOp : MonoBehaviour {

    public ShipGame ships;
    public GameObject Crosshair;
    
    private ShipField piece;

	void OnMouseUp()
    {
        Crosshair.SetActive(false);

        // The same conditions are checked again at release, so a cell picked earlier is not fired
        // at if the turn or game state changed in the meantime.
        if (piece != null && ships.isMyTurn
            && (piece.Color==ShipField.PieceColor.None || piece.Color==ShipField.PieceColor.Occupied)
            && ships.readyMe && ships.readyOpponent && ships.GameOn)
            ships.OnPieceClicked(1, piece.Row, piece.Col);
        else
        {
            // Any release that does not fire resets both character animations to neutral.
            ships.Kosmo.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("kosmo-neutral");
            ships.Picus.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("picus-neutral");
        }
        piece = null;


	}	

	void OnMouseDrag()
	{
        if (ships.isMyTurn && ships.readyMe && ships.readyOpponent && ships.GameOn)
        {
            Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // piece is not cleared before the scan, so dragging off the board keeps the last cell
            // found. If colliders overlap, the last match in row-major order wins.
            for (int i = 0; i < ShipGame.BOARD_SIZE; ++i )
                for (int j = 0; j < ShipGame.BOARD_SIZE; ++j)
                        if (ships._board[1, i, j].GetComponent<BoxCollider2D>().OverlapPoint(new Vector2(mouse.x, mouse.y)))
                            piece = ships._board[1, i, j];

            if (piece != null)
                if (piece.Color == ShipField.PieceColor.None || piece.Color == ShipField.PieceColor.Occupied)
                {

                    Crosshair.SetActive(true);
                    Crosshair.transform.parent.position = piece.transform.position;
                    return;
                }

            // Reached when no cell was ever found or the kept cell is no longer None or Occupied,
            // so a release then fires nothing.
            piece = null;
            Crosshair.SetActive(false);
        }
        
        
	}
	void OnMouseDown()
    {
        if (ships.isMyTurn && ships.readyMe && ships.readyOpponent && ships.GameOn)
        {
            Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            for (int i = 0; i < ShipGame.BOARD_SIZE; ++i)
                for (int j = 0; j < ShipGame.BOARD_SIZE; ++j)
                    if (ships._board[1, i, j].GetComponent<BoxCollider2D>().OverlapPoint(new Vector2(mouse.x, mouse.y)))
                        piece = ships._board[1, i, j];

            if (piece != null)
                if (piece.Color == ShipField.PieceColor.None || piece.Color == ShipField.PieceColor.Occupied)
                {

                    Crosshair.SetActive(true);
                    Crosshair.transform.parent.position = piece.transform.position;
                    Crosshair.GetComponent<Animator>().Play("Crosshair");
                    // The scared and tongue expressions swap between the two characters depending
                    // on IAmPicusWhite.
                    if (ships.IAmPicusWhite)
                    {
                        ships.Kosmo.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("kosmo-scared");
                        ships.Picus.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("picus-tongue");
                    }
                    else
                    {
                        ships.Kosmo.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("kosmo-tongue");
                        ships.Picus.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("picus-scared");
                    }
                }
        }
    }
}
