/*
 * Button that loads the scene named by target when clicked. When it selects a game, it first
 * stores gameId in LobbyList.
 */
using UnityEngine;

public class SceneButton : Button
{
    public string target;
    public bool pulse;

    public bool isGameSelect;
    public int gameId;


    public new void Start()
    {
        if (pulse)
            GetComponentInParent<Animator>().Play("Float");
    }

    public override void DoAction()
    {
        if (isGameSelect)
        {
            LobbyList.gameId = gameId;
        }

        Application.LoadLevel(target);
    }
}
