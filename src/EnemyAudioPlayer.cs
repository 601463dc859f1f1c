/*
 * Plays one of the three child sound players, chosen at random, then restarts its own timer with a
 * new random delay of up to six seconds.
 */
using Godot;
using System;

public partial class EnemyAudioPlayer : Node2D
{
	private Godot.Timer timer;
	public override void _Ready()
	{
		timer = GetNode<Godot.Timer>("Timer");
		timer.WaitTime = new Random().NextDouble()*6;
		timer.Start();
		timer.Timeout += this.onTimeout;
	}
	public void onTimeout(){
		// NextInt64(0,3) gives 0, 1 or 2, so the child players must be named "0", "1" and "2".
		var track = new Random().NextInt64(0,3);
		GetNode<AudioStreamPlayer2D>(track.ToString()).Play(0f);
		timer.WaitTime = new Random().NextDouble()*6;
		timer.Start();
	}

	public override void _Process(double delta)
	{
	}
}
