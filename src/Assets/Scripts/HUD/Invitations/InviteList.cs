/*
 * Keeps a vertical stack of invite entries, one per player id, inside a draggable container.
 * InviteAdd filters the id, builds an entry through CreateInvite at the next free slot, grows the
 * box collider by one 2.5-unit slot and realigns. InviteRemove slides later entries up one slot,
 * animates the removed entry away, shrinks the collider and realigns. inviteList holds slot order
 * while inviteSet blocks duplicate ids, so the two change together.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class InviteList : DragVertical {

    public GameObject Invite;
	public LobbyList lobby;

	public List<Invite> inviteList = new List<Invite>();
	/// <summary>
	/// Mirrors the PlayerIds in inviteList for fast duplicate checks; every add and remove touches
	/// both.
	/// </summary>
	public HashSet<string> inviteSet = new HashSet<string>();

	public void CreateInvite(int pos, BoxCollider2D box, PlayerRIO p)
	{
		if (!inviteSet.Contains (p.Id) && p.Id != lobby.statsMine.PlayerUnpacked.Id) {
			GameObject inviteObject = Instantiate(Invite) as GameObject;
			inviteObject.transform.parent = gameObject.transform;
			// Each slot sits 2.5 units below the previous one, and slot 0 sits 1.3 units under the
			// collider's top edge (center.y + size.y/2).
			inviteObject.transform.position = new Vector3 (2.575f - box.size.x/2, -1.3f + box.size.y/2 + box.center.y - (2.5f * pos)) + gameObject.transform.position;
			
			//Set the name of the player and its size;
			GameObject nameObject = inviteObject.transform.GetChild(0).GetChild(3).gameObject;
			TextMesh nameText = nameObject.GetComponent<TextMesh>();
			nameText.text = p.Name;
			nameText.transform.localScale = 0.1f * Vector3.one;
			if(nameText.renderer.bounds.size.x > 3)
			{
				// Rescales so the name spans about 3 units: a width of 6 at scale 0.1 gives x =
				// 0.3/6 = 0.05, which halves it to 3.
				float x = 0.3f / nameText.renderer.bounds.size.x;
				nameText.transform.localScale = new Vector3(x,x,x);
			}
			
			//Set the points of the player
			GameObject pointsObject = inviteObject.transform.GetChild(0).GetChild(2).gameObject;
			TextMesh pointsText = pointsObject.GetComponent<TextMesh>();
			pointsText.text = p.Points + "★";

			//Set the color of all the HUD
			pointsText.color = nameText.color = p.Color;
			// Averages the player colour with white, so pure red (1,0,0,1) becomes (1,0.5,0.5,1).
			inviteObject.transform.GetChild(0).GetChild(1).gameObject.GetComponent<SpriteRenderer>().color = (p.Color + Color.white)/2.0f;

            //Set Scale to 0 and then animate
            inviteObject.transform.localScale = Vector3.zero;
			inviteObject.GetComponent<Animator>().Play("GrowFancy");
			// Assumes p.Id is a key in playerDictionary; InviteAdd checks this before calling.
			lobby.playerDictionary [p.Id].parentRow.Status = PlayerRow.PlayerStatus.Inviting;

			//Add the new to the array
			Invite inviteScript = inviteObject.GetComponent<Invite>();
			inviteScript.lobby = lobby;
			inviteScript.PlayerId = p.Id;
			inviteList.Add(inviteScript);
			inviteSet.Add(p.Id);

			StartCoroutine(inviteScript.WaitPulse());
		}
    }

    public void InviteAdd(string playerId)
    {
		//Check if the player is already in the invite list or in the room
		if (!inviteSet.Contains (playerId) && playerId != lobby.statsMine.PlayerUnpacked.Id && lobby.playerDictionary.ContainsKey(playerId)) {
			BoxCollider2D invitesBoxCollider = GetComponent<BoxCollider2D>();
			// The count before adding is the new slot index, so screen order follows list order.
			CreateInvite (inviteList.Count, invitesBoxCollider, lobby.playerDictionary [playerId]);
			invitesBoxCollider.size = new Vector2 (invitesBoxCollider.size.x, (inviteList.Count) * 2.5f);
			// Moving the center down half a slot while the size grows by one slot keeps the top
			// edge fixed and extends only the bottom.
			invitesBoxCollider.center = new Vector2 (invitesBoxCollider.center.x, invitesBoxCollider.center.y - 1.25f);

			AlignPosition (transform.position);
		}
    }

    public void InviteRemove(string playerId)
    {
		int counter = -1; //Position in the invitelist
        for (int i = 0; i < inviteList.Count; i++)
        {
			// Only entries after the match move up 2.5 units to close the gap; earlier ones stay
			// put.
			if(inviteList[i].PlayerId == playerId) {
				counter = i;
			}
			else if(counter >= 0) {
				inviteList[i].transform.position = new Vector3(inviteList[i].transform.position.x, inviteList[i].transform.position.y + 2.5f, inviteList[i].transform.position.z);
				inviteList[i].transform.GetChild(0).GetComponent<Animator>().Play("MoveUp"); //Make it a bit more shiny
				StartCoroutine(inviteList[i].WaitMoveUp());
			}
        }
		
		if (counter > -1) {
			Invite inviteScriptDelete = inviteList[counter];
			inviteSet.Remove (playerId);
			// The id leaves the list and set at once, so it can be invited again while the old
			// entry still plays its shrink animation.
			inviteList.RemoveAt (counter);
			inviteScriptDelete.GetComponent<Animator>().Play("Shrink");
			StartCoroutine(inviteScriptDelete.WaitDestroy());
		}

		//From the partners
		lobby.playerDictionary [playerId].parentRow.Status = PlayerRow.PlayerStatus.Default;

		//Adjust collider
		BoxCollider2D invitesBoxCollider = GetComponent<BoxCollider2D>();
        invitesBoxCollider.size = new Vector2(invitesBoxCollider.size.x, (inviteList.Count) * 2.5f);
        // Raising the center by half a slot mirrors the growth step and keeps the top edge in
        // place.
        invitesBoxCollider.center = new Vector2(invitesBoxCollider.center.x, invitesBoxCollider.center.y + 1.25f);

		//Edit the world position
		AlignPosition(transform.position);
    }

}
