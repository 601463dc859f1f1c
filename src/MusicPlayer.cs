/*
 * Plays the intro track, then switches to the in-game track when a node named base joins the root,
 * and moves from in-game to endgame when in-game finishes.
 */
using Godot;

public partial class MusicPlayer : AudioStreamPlayer2D
{
	[Export]
	private AudioStreamWav intro;
	[Export]
	private AudioStreamWav ingame;
	[Export]
	private AudioStreamWav endgame;

	public override void _Ready()
	{
		this.Finished += onEnd;

		GetTree().Root.ChildEnteredTree += (node) => {
			GD.Print(node.Name);
			if (node.Name == "base")
			{
				//Called for Base
				PlayIngame();
			}
			else if (Stream != intro)
			{
				PlayIntro();
			}
		};
		PlayIntro();
	}

	public override void _Process(double delta)
	{
	}

	public void onEnd()
	{
		// Only ingame advances to endgame; any other track restarts when it finishes.
		if (Stream == ingame)
		{
			Stream = endgame;
		}
		Play();
	}

	public void PlayIntro()
	{
		this.Stream = intro;

		Play();
	}

	public void PlayIngame()
	{
		this.Stream = ingame;

		Play();
	}
}
