/*
 * A label drifts up-right and fades every frame until it is freed after one second.
 */
using Godot;
using System;

public partial class HurtText : Label
{
	private DateTime SpawnTime = DateTime.Now;

	public override void _Ready()
	{
	}


	public override void _Process(double delta)
	{
		GlobalPosition += new Vector2(0.1f, -0.1f);
		Modulate = new Color(1, 1, 1, Modulate.A - 0.01f);


		// Timed by wall clock, not by frame count.
		if (SpawnTime + TimeSpan.FromSeconds(1) < DateTime.Now)
			QueueFree();
	}
}
