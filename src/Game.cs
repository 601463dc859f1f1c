/*
 * Resets score, wave and enemy health multiplier when the scene is ready.
 */
using Godot;

public partial class Game : Node2D
{
	public override void _Ready()
	{
		Globals.Score = 0;
		Globals.EnemyHealthMultiplier = 1;
		Globals.Wave = 0;
	}

	public override void _Process(double delta)
	{
	}
}
