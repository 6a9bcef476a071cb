using UnityEngine;
#if UNITY_ANDROID
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
#endif

public class DevToolbox : MonoBehaviour
{
    public enum FunctionalityId
    {
        PlayerAdd,
        PlayerRemove,
        Invite
    }
    public FunctionalityId ButtonType;
    public LobbyList lobby;
    public InviteList invites;

    private void OnMouseDown()
    {
        switch (ButtonType)
        {
            case FunctionalityId.PlayerAdd:
                lobby.PlayerAdd(RandomPlayer());
                break;
            case FunctionalityId.PlayerRemove:
                lobby.PlayerRemove(lobby.playerList[UnityEngine.Random.Range(0, lobby.playerList.Count)].User.Id);
                break;
            case FunctionalityId.Invite:
                invites.InviteAdd(lobby.playerList[UnityEngine.Random.Range(0, lobby.playerList.Count)].User.Id);
                break;
        }
    }

    public static string RandomPlayer()
    {
        string name = "PlayerRIO" + ((int)(UnityEngine.Random.value * 1000));

        return name + 
			PlayerRIO.recordSeparator +
			((int)(UnityEngine.Random.value * 200000)) + PlayerRIO.recordSeparator + 
			((int)(UnityEngine.Random.value * 200000)) + PlayerRIO.recordSeparator + 
			((int)(UnityEngine.Random.value * 200000)) + PlayerRIO.recordSeparator + 
			((int)(UnityEngine.Random.value * 200000)) + PlayerRIO.recordSeparator + 
			((int)(UnityEngine.Random.value * 200000)) + PlayerRIO.recordSeparator + 
			((int)(UnityEngine.Random.value * 200000)) + PlayerRIO.recordSeparator + 
			((int)(UnityEngine.Random.value * 1000))   + PlayerRIO.recordSeparator + 
			((int)(UnityEngine.Random.value * 1000))   + PlayerRIO.recordSeparator + 
			((int)(UnityEngine.Random.value * 1000))   + PlayerRIO.recordSeparator + 
			"00" + PlayerRIO.recordSeparator +
			name;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
