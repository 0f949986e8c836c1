using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game as a player does: the server stand-in in-process on a free port, the host's scenes and typed commands.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly GameServer.Server Server = new GameServer.Server();
	protected readonly int Port;
	protected readonly string Prefs = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
	protected GameHost Host;

	protected GameTest()
	{
		Port = Server.Start(0);
	}

	/// <summary>Starts the host (splash, server settings screen) with extra host arguments.</summary>
	protected void StartHost(params string[] args)
	{
		Host = new GameHost(new[] { "--prefs", Prefs, "--server-port", Port.ToString(), "--speed", "2" }.Concat(args).ToArray());
		Host.Start();
		Assert.True(Host.RunUntil(() => Current is ServerSettingsScreenController, 20), Host.Run("screen"));
	}

	/// <summary>Starts the host and plays through loading to the first screen after it.</summary>
	protected void StartGame(params string[] args)
	{
		StartHost(args);
		Run("click ServerSettingsScreenController.OnClickStart");
		Assert.True(Host.RunUntil(() => GameManager.initialLoadingComplete && !(Current is PreloadScreenController), 60), Host.Run("screen"));
	}

	/// <summary>From a new player's first screen to the main menu (the debug build's tutorial skip).</summary>
	protected void StartAtMainMenu(params string[] args)
	{
		StartGame(args);
		Run("click FirstGameTutorialController.OnPressSkipTutorial");
		Until(() => Current is MainMenuScreenController);
	}

	protected ScreenBaseController Current { get { return Accessor.instance == null || Accessor.instance.ScreenViewManager == null ? null : Accessor.instance.ScreenViewManager.CurrentController; } }
	protected OverlayBaseController Overlay { get { return Accessor.instance == null || Accessor.instance.OverlayViewManager == null ? null : Accessor.instance.OverlayViewManager.CurrentController; } }
	protected DataAccessor Data { get { return Accessor.instance.Data; } }

	/// <summary>Runs a typed command; fails on the host's error lines.</summary>
	protected string Run(string command)
	{
		string output = Host.Run(command);
		Assert.False(output.StartsWith("error"), command + ": " + output);
		return output;
	}

	protected void Until(Func<bool> condition, float seconds = 30)
	{
		Assert.True(Host.RunUntil(condition, seconds), Host.Run("screen"));
	}

	protected GameServer.PlayerRec ServerPlayer(string id)
	{
		lock (Server.State) return Server.State.Players[id];
	}

	public void Dispose()
	{
		Server.Stop();
		try { Directory.Delete(Prefs, true); } catch (IOException) { }
	}
}

public static class CardButtons
{
	/// <summary>The answer button (1..4) that shows a choice number, found by its text.</summary>
	public static int ButtonOf(this CardController card, int choiceNum)
	{
		string text = card.question.GetChoice(choiceNum).Text;
		return Array.FindIndex(new[] { card.choiceText1, card.choiceText2, card.choiceText3, card.choiceText4 }, t => t.text == text) + 1;
	}
}
