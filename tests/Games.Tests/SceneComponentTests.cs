using UnityEngine;
using Xunit;

public class SceneComponentTests
{
	[Fact]
	public void AlignCameraLobbyAndSetAnimationStateFitTheLobbyToTheScreen()
	{
		World.Fresh(0);
		EngineHost.LoadScene("Lobby");
		Camera.main.aspect = 4f / 3f;
		// One short run lets the scene start and react to the changed aspect before anything is
		// read.
		World.Run(0.1f);
		// Expected size on a 4:3 screen: 5 × 16/9 × 0.75 ≈ 6.667.
		Assert.Equal(5f * 16f / 9f * 0.75f, Camera.main.orthographicSize, 4);
		Transform theme = World.Get("Themes").transform.GetChild(0);
		Assert.Equal(4f / 3f, theme.GetChild(0).localScale.y, 4);
		Assert.Equal(5f / 3f, World.Get("GameInfoText").transform.position.y, 4);
		Assert.Equal("Float", World.Get("Tutorial1").GetComponent<Animator>().state);
	}

	[Fact]
	public void SortingLayerFor3dAndTheBackButtonOfAGame()
	{
		World.Fresh(2);
		World.Load("Reversi");
		Renderer body = World.Get("KosmoBody").renderer;
		Assert.Equal("Characters", body.sortingLayerName);
		Assert.Equal(1, body.sortingOrder);
		World.Tap("Back");
		Assert.Equal("Lobby", Application.loadedLevelName);
	}
}
