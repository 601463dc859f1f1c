/*
 * Score screen: it focuses the Back button when a gamepad is connected, loads saved scores through
 * ScoreManager and lists them highest first, one "key: value" line per entry. The Back handler
 * loads the main menu scene.
 */
using Godot;
using System.Linq;
using tallera;

public partial class Scoreboard : MarginContainer
{
	public override void _Ready()
	{
		if (Input.GetConnectedJoypads().Count != 0)
		{
			var backButton = GetNode<Button>("CenterContainer/VBoxContainer/Back");
			backButton.GrabFocus();
		}

		ScoreManager scoreManager = new ScoreManager();
		scoreManager.LoadScoreBoard();

		// Best score first.
		var lines = scoreManager.ScoreBoard
			.OrderByDescending(entry => entry.Value)
			.Select(entry => $"{entry.Key}: {entry.Value}");
		GetNode<Label>("CenterContainer/VBoxContainer/Scores").Text = string.Join("\n", lines);
	}

	public void onBackButtonPressed()
	{
		GetTree().ChangeSceneToFile("res://scenes/Gui/MainMenu.tscn");
	}
}
