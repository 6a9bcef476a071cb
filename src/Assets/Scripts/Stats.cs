/*
 * Shows one player's stats on a row of text meshes: children 0 and 1 get name and points in the
 * player's colour, and children 2 to 4 get wins, losses and escapes, so the child order must
 * match.
 */
using UnityEngine;

public class Stats : MonoBehaviour {
	public PlayerRIO PlayerUnpacked { get; private set; }

	public void SetPlayer (PlayerRIO player) {
		PlayerUnpacked = player;
		TextMesh name = transform.GetChild (0).GetComponent<TextMesh> ();
		TextMesh points = transform.GetChild (1).GetComponent<TextMesh> ();
		name.text = player.Name;
		points.text = player.Points + "★";
		points.color = name.color = player.Color;
		transform.GetChild (2).GetComponent<TextMesh> ().text = player.StatWins.ToString ();
		transform.GetChild (3).GetComponent<TextMesh> ().text = player.StatLoses.ToString ();
		transform.GetChild (4).GetComponent<TextMesh> ().text = player.StatEscapes.ToString ();
	}
}
