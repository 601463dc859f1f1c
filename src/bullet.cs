using Godot;
using tallera.interfaces;

public partial class bullet : Area2D, Damaging, IBullet
{
	public float Speed;
	public Vector2 Direc { get; set; }
	public int Damage { get; set; } = 2;
	public override void _Ready()
	{
		// A zero direction means no shooter set one, so the current aim is used instead.
		if (Direc == Vector2.Zero)
		{
			Direc = InputUtils.GetAimVector(this);
		}
		Speed = 400;
		// Only static bodies such as walls remove the bullet; other bodies pass through.
		this.BodyEntered += (Node2D node) =>
		{
			if (node is StaticBody2D)
			{
				this.QueueFree();
			}
		};
	}
	public bool MinigunBullet = false;
	// Called every frame. 'delta' is the elapsed time since the previous frame.
	public override void _Process(double delta)
	{
		GlobalPosition += Direc * Speed * (float)delta;
	}
}
