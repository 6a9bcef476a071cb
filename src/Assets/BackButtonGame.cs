/*
 * Back button that shrinks its parent when pressed and restores it on release. It acts only if the
 * release lands inside its collider.
 */
using UnityEngine;

public class BackButtonGame : MonoBehaviour {

    public Game game;

	void OnMouseDown () {
        GetComponentInParent<Animator>().Play("Smaller");
	
	}
    void OnMouseUp()
    {
        GetComponentInParent<Animator>().Play("SmallerBack");

        Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (GetComponent<BoxCollider2D>().OverlapPoint(new Vector2(mouse.x, mouse.y)))
        {
            DoAction();
        }
    }

    public void DoAction(){
        // Asks for confirmation while a game runs against an opponent; otherwise it returns
        // straight to Lobby.
        if (game.GameOn && PlayerRIO.opponent!=null)
        {
            game.ConfirmExit();
        }
        else{
            Application.LoadLevel("Lobby");
        }


	}
}
