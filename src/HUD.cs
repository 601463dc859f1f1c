/*
 * Heads-up display: every frame it rewrites the stats label from Globals.Player, Globals.Score and
 * Globals.Wave, and it sets the gun icon from Registry.GunIcons by the player's CurrentGun.
 * PlayTitle shows a title that TitleTimer's timeout hides again.
 */
using Godot;
using tallera;

public partial class HUD : CanvasLayer
{
	private Label stats;
	private Label title;
	private Timer titleTimer;
	private TextureRect gunIcon;

	public override void _Ready()
	{
		stats = GetNode<Label>("Stats");
		title = GetNode<Label>("Title");
		gunIcon = GetNode<TextureRect>("GunIcon");
		titleTimer = GetNode<Timer>("TitleTimer");
		titleTimer.Timeout += onTitleTimeout;
		title.Visible = false;
	}

	public override void _Process(double delta)
	{
		// Requires Globals.Player, which player._Ready sets.
		var player = Globals.Player;
		stats.Text = $"Health: {player.Health}/{player.MaxHealth}  Score: {Globals.Score}  Wave: {Globals.Wave}";
		gunIcon.Texture = Registry.GunIcons[player.CurrentGun];
	}

	/// <summary>
	/// Shows the title until TitleTimer ends; a new title restarts it.
	/// </summary>
	public void PlayTitle(string text)
	{
		title.Text = text;
		title.Visible = true;
		titleTimer.Start();
	}

	public void onTitleTimeout()
	{
		title.Visible = false;
	}
}
