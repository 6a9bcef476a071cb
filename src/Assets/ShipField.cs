/*
 * Represents one board cell with its row, column and board id; its Color setter also drives the
 * cell's Animator. The coroutines delay their effects by a small random amount, so cells changed
 * together animate staggered rather than in sync.
 */
using UnityEngine;
using System;
using System.Collections;

	public class ShipField : MonoBehaviour
	{
		public enum PieceColor
		{
			None,Occupied,Red,Missed,Burning,Sunk
		}

		

		public int Row 
		{
			get;
			set;
		}

		
		public int Col 
		{
			get;
			set;
		}
		
		public int BoardId{
			get;
			set;
		}

		PieceColor color;


		public PieceColor Color
        {
			get{ return color; }
			set
            {
				color=value;
			
				// None and Occupied both show the empty animation immediately; every other state
				// starts after a delay through WaitAnimate.
				if(color==PieceColor.None){
                    GetComponent<Animator>().Play("ShipNothin");
				}
                if (color == PieceColor.Occupied)
                {
                    GetComponent<Animator>().Play("ShipNothin");
                }
                
				if(color==PieceColor.Red){
                    
                   StartCoroutine(WaitAnimate("ShipRed"));
                    
				}
				if(color==PieceColor.Missed){
                    
                    StartCoroutine(WaitAnimate("ShipMissed"));
					
				}
				if(color==PieceColor.Burning){
                    StartCoroutine(WaitAnimate("ShipBurn"));
				}
				if(color==PieceColor.Sunk){
					
					StartCoroutine(WaitAnimate("ShipSunk"));

				}
			}
		}

		public IEnumerator WaitParticle(int n)
		{
			// The delay is random between 0 and 0.2 seconds.
			yield return new WaitForSeconds(UnityEngine.Random.value/5.0f);
			transform.GetChild (n).GetComponent<ParticleSystem>().Play();
		}

		public IEnumerator WaitAnimate(string animation)
		{
			// The delay is random between 0 and 0.25 seconds.
			yield return new WaitForSeconds(UnityEngine.Random.value/4.0f);
			GetComponent<Animator>().Play(animation);
		}

		public IEnumerator WaitGrow()
		{
			Animator anim = GetComponent<Animator>();
            anim.Play("Scale0");
            // Scale0 shows first, then after up to 0.2 s Grow plays for 0.25 s before the cell
            // settles on Nothin.
            yield return new WaitForSeconds(UnityEngine.Random.value / 5.0f);
			anim.Play("Grow");
			yield return new WaitForSeconds(0.25f);
			anim.Play("Nothin");
		}

	}
