/*
 * Drives the look of one clickable board cell in a Unity scene. Setting Color picks an Animator
 * state or starts a short, randomly delayed coroutine, and Unity mouse callbacks are raised again
 * as the MouseDown and MouseUp events. The setter compares the new value with the stored one
 * before storing it, which tells a black-white flip apart from a fresh placement. The code expects
 * a fixed child layout: child 0 holds the scaling Animator, its first child the sprite Animator,
 * and children 1 and 2 particle systems.
 */
using UnityEngine;
using System.Collections;
using System;

public class RevPiece : MonoBehaviour, IRevPiece {

	public int Row { get; set; }

	public int Col { get; set; }
	
	private PieceColor color;
	public PieceColor Color {
		get { return color; }
		set {
			Animator anim = transform.GetChild(0).GetChild(0).GetComponent<Animator>();
			switch (value) {
			
			case PieceColor.None:
				anim.Play("RevNone");
				break;
			case PieceColor.PotentialWhite:
				anim.Play("RevWhitePotential");
				StartCoroutine(WaitGrow());
				break;
			case PieceColor.PotentialBlack:
				anim.Play("RevBlackPotential");
				StartCoroutine(WaitGrow());
				break;
			case PieceColor.White:
				// Only a direct change from black plays the flip and the particle burst from child
				// 2; any other earlier color just shows white.
				if(color == PieceColor.Black) {
					StartCoroutine(WaitSpriteTrans("RevBlack2White"));
					StartCoroutine(WaitParticle(2));
				}
				else {

					anim.Play("RevWhite");
				}
				break;
			case PieceColor.Black:
				if(color == PieceColor.White) {
					StartCoroutine(WaitSpriteTrans("RevWhite2Black"));
					StartCoroutine(WaitParticle(1));
				}
				else {
					anim.Play("RevBlack");
				}
				break;
			}

			color = value;
		}
	}

	public bool IsShaky { get; set; }

	public event EventHandler MouseDown;
	public event EventHandler MouseUp;

	public IEnumerator WaitParticle(int n) {

		// Random.value is between 0 and 1, so the delay is 0 to 0.2 seconds, staggering effects
		// across cells.
		yield return new WaitForSeconds(UnityEngine.Random.value / 5);
		transform.GetChild(n).GetComponent<ParticleSystem>().Play();

	}

	public IEnumerator WaitSpriteTrans(string animation) {

		Animator anim = transform.GetChild(0).GetChild(0).GetComponent<Animator>();

		yield return new WaitForSeconds(UnityEngine.Random.value / 5);
		anim.Play(animation);

	}

	public IEnumerator WaitGrow() {

		Animator anim = transform.GetChild(0).GetComponent<Animator>();
		anim.Play("Scale0");

		yield return new WaitForSeconds(UnityEngine.Random.value / 5);
		anim.Play("Grow");

		yield return new WaitForSeconds(.25f);
		anim.Play("Nothin");

	}

	public IEnumerator WaitShake() {

		IsShaky = true;
		Animator anim = transform.GetChild(0).GetComponent<Animator>();

		yield return new WaitForSeconds(UnityEngine.Random.value / 5);
		// IsShaky is read again after the delay, so clearing it before then keeps the shake from
		// playing.
		if(IsShaky) {
			anim.Play("Shake");
		}

	}

	void OnMouseDown() {
		if(this.MouseDown != null) {
			this.MouseDown(this, null);
		}
	}

	void OnMouseUp() {
		if(this.MouseUp != null) {
			this.MouseUp(this, null);
		}
	}

	public bool IsEmpty() {
		// Potential colors count as empty, so a preview marker does not occupy the cell.
		return Color == PieceColor.None || Color == PieceColor.PotentialWhite || Color == PieceColor.PotentialBlack;
	}

	public static PieceColor OpposingColor(PieceColor color) {
		switch(color) {
		case PieceColor.White:
			return PieceColor.Black;
		case PieceColor.Black:
			return PieceColor.White;
		}
		return PieceColor.None;
	}

	public static PieceColor PotentialColor(PieceColor color) {
		switch(color) {
		case PieceColor.Black:
			return PieceColor.PotentialBlack;
		case PieceColor.White:
			return PieceColor.PotentialWhite;
		}
		return PieceColor.None;
	}

	public enum PieceColor { None, PotentialWhite, PotentialBlack , White, Black };
}
