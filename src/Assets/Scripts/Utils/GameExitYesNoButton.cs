/*
 * A yes/no button for the exit prompt that plays the parent's shrink animation on press and
 * restores it on release. It passes IsOK to the board's ExitYesNo only when released inside its
 * box collider.
 */
using UnityEngine;

public class GameExitYesNoButton : MonoBehaviour {
	
	public Game board;
	
	public bool IsOK;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnMouseDown() {
		this.GetComponentInParent<Animator>().Play("Smaller");
	}
	
	void OnMouseUp() {
		this.GetComponentInParent<Animator>().Play("SmallerBack");
		Vector3 inputPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if ( this.GetComponent<BoxCollider2D>().OverlapPoint(new Vector2(inputPos.x, inputPos.y)) ) {
        	board.ExitYesNo(this.IsOK);
		}
	}
	
}
