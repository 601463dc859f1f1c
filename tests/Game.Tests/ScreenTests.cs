/*
 * Drives the menu, game-over and scoreboard screens through their buttons, and round-trips the
 * ScoreManager save. Buttons are pressed by emitting their pressed signal. A zero step follows
 * each press that changes scene, so the new scene is current before it is checked. The save file
 * lives in the run's user folder and is deleted after each test, so every test starts without one.
 */
using System.IO;
using Godot;
using Scenes;
using tallera;
using Xunit;

public class ScreenTests : GameTest
{
	private const string Box = "CenterContainer/VBoxContainer/";
	private static string SaveFile => Path.Combine(UserDir, "scoreboard.save");

	private static void Click(string button) => Tree.CurrentScene.GetNode<Button>(Box + button).EmitSignal("pressed");

	private static string Shown(string label) => Tree.CurrentScene.GetNode<Label>(Box + label).Text;

	[Fact]
	public void SavedBoardIsReadBackByANewScoreManager()
	{
		var saved = new ScoreManager();
		saved.ScoreBoard["Ann"] = 12;
		saved.ScoreBoard["Bob"] = 3;
		saved.SaveScoreBoard();

		var loaded = new ScoreManager();
		loaded.LoadScoreBoard();
		Assert.Equal(12, loaded.ScoreBoard["Ann"]);
		Assert.Equal(3, loaded.ScoreBoard["Bob"]);
	}

	[Fact]
	public void MissingOrUnparsableSaveLeavesTheBoard()
	{
		var manager = new ScoreManager();
		manager.ScoreBoard["Ann"] = 5;
		// With no save file yet, loading keeps the board as it is. The next load meets text that
		// is not JSON and must keep it too.
		manager.LoadScoreBoard();
		File.WriteAllText(SaveFile, "{not json");
		manager.LoadScoreBoard();
		Assert.Equal(5, manager.ScoreBoard["Ann"]);
		Assert.Single(manager.ScoreBoard);
	}

	[Fact]
	public void PlayOpensANewGame()
	{
		Globals.Score = 7;
		Globals.Wave = 3;
		Globals.EnemyHealthMultiplier = 2;
		Open(Project.MainScene);
		Click("Play");
		Tree.Step(0);
		Assert.Equal("base", Tree.CurrentScene.Name.ToString());
		Assert.Equal((0, 0, 1f), (Globals.Score, Globals.Wave, Globals.EnemyHealthMultiplier));
	}

	[Fact]
	public void MainMenuOpensTheScoreboardAndQuits()
	{
		Open(Project.MainScene);
		Click("Scoreboard");
		Tree.Step(0);
		Assert.IsType<Scoreboard>(Tree.CurrentScene);
		Open(Project.MainScene);
		Click("Quit");
		Assert.True(Tree.QuitRequested);
	}

	[Fact]
	public void GamepadFocusesPlay()
	{
		Open(Project.MainScene);
		Assert.False(Tree.CurrentScene.GetNode<Button>(Box + "Play").HasFocus());
		// Registering joypad 0 before reopening the menu is what makes Play take focus.
		Input.ConnectedJoypads.Add(0);
		Open(Project.MainScene);
		Assert.True(Tree.CurrentScene.GetNode<Button>(Box + "Play").HasFocus());
	}

	[Fact]
	public void GameoverSubmitsTheScoreAndShowsTheBoard()
	{
		Globals.Score = 42;
		Open("res://scenes/Gui/Gameover.tscn");
		Assert.Equal("Score: 42", Shown("Score"));
		Tree.CurrentScene.GetNode<LineEdit>(Box + "Name").Text = "Ann";
		Click("Submit");
		Tree.Step(0);
		Assert.Equal("Ann: 42", Shown("Scores"));
	}

	[Fact]
	public void BlankNameIsAnonymousAndOnlyABetterScoreReplaces()
	{
		// Traced: the blank "  " stores Anonymous at 10, a typed "Anonymous" with 4 is lower and
		// leaves 10, and the empty name with 12 replaces it.
		foreach (var (name, score) in new[] { ("  ", 10), ("Anonymous", 4), ("", 12) })
		{
			Globals.Score = score;
			Open("res://scenes/Gui/Gameover.tscn");
			Tree.CurrentScene.GetNode<LineEdit>(Box + "Name").Text = name;
			Click("Submit");
			Tree.Step(0);
		}
		var board = new ScoreManager();
		board.LoadScoreBoard();
		Assert.Equal(12, board.ScoreBoard["Anonymous"]);
		Assert.Single(board.ScoreBoard);
	}

	[Fact]
	public void ScoreboardListsBestFirstAndGoesBack()
	{
		var manager = new ScoreManager();
		manager.ScoreBoard["Low"] = 1;
		manager.ScoreBoard["High"] = 9;
		manager.ScoreBoard["Mid"] = 5;
		manager.SaveScoreBoard();
		Open("res://scenes/Gui/Scoreboard.tscn");
		// Names come out by score, highest first, one per line.
		Assert.Equal("High: 9\nMid: 5\nLow: 1", Shown("Scores"));
		Click("Back");
		Tree.Step(0);
		Assert.IsType<MainMenu>(Tree.CurrentScene);
	}
}
