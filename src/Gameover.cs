/*
 * Shows the score held in Globals and, on submit, records it under the typed name, then opens the
 * scoreboard.
 */
using Godot;
using System;
using tallera;

public partial class Gameover : MarginContainer
{

	private Label scoreLabel;
	private LineEdit nameInput;

	public override void _Ready()
	{
		// Focus Submit when a gamepad is connected, so it can be pressed without a mouse.
		if (Input.GetConnectedJoypads().Count != 0)
		{
			var submitButton = GetNode<Button>("CenterContainer/VBoxContainer/Submit");
			submitButton.GrabFocus();
		}

		scoreLabel = GetNode<Label>("CenterContainer/VBoxContainer/Score");
		nameInput = GetNode<LineEdit>("CenterContainer/VBoxContainer/Name");


		scoreLabel.Text = $"Score: {Globals.Score}";

	}

	public override void _Process(double delta)
	{

	}

	public void onSubmit()
	{
		ScoreManager scoreManager = new ScoreManager();

		int score = Globals.Score;

		string name = nameInput.Text;

		if (name.Trim() == "")
		{
			name = "Anonymous";
		}

		scoreManager.LoadScoreBoard();

		// Each name keeps only its best score; ties and lower scores leave the loaded board
		// unsaved.
		if (!scoreManager.ScoreBoard.ContainsKey(name) || scoreManager.ScoreBoard[name] < score)
		{
			scoreManager.ScoreBoard[name] = score;
			scoreManager.SaveScoreBoard();
		}

		GetTree().ChangeSceneToFile("res://scenes/Gui/Scoreboard.tscn");
	}
}
