/*
 * Main menu whose buttons start the game, open the scoreboard or quit.
 */
using Godot;
public partial class MainMenu : MarginContainer
{
	public override void _Ready()
	{
		// With a gamepad connected, Play takes focus so the menu is usable without a mouse.
		if (Input.GetConnectedJoypads().Count != 0)
		{
			var playButton = GetNode<Button>("CenterContainer/VBoxContainer/Play");
			playButton.GrabFocus();
		}

	}

	public override void _Process(double delta)
	{

	}

	public void onPlayButtonPressed()
	{

		GetTree().ChangeSceneToFile("res://base.tscn");

	}
	public void onQuitButtonPressed()
	{
		GetTree().Quit();

	}

	public void onScoreboardButtonPressed()
	{
		GetTree().ChangeSceneToFile("res://scenes/Gui/Scoreboard.tscn");
	}
}
