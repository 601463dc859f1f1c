/*
 * Moves a damaging area straight along Direc, which the spawner sets, at 500 pixels per second.
 */
using Godot;
using tallera.interfaces;

public partial class ShotgunBullet : Area2D, Damaging, IBullet
{
	private float Speed;
	public Vector2 Direc { get; set; }
	
	public int Damage { get; set; } = 2;
	
	public override void _Ready()
	{
		Speed = 500;
	}

	public override void _Process(double delta)
	{
		GlobalPosition += Direc * Speed * (float)delta;
	}
}
