using Godot;
using tallera.interfaces;

public partial class VomitBullet : Area2D, DamagingPlayer
{

	public bool moving = true;
	public float speed = 150;
	Sprite2D sprite;
	GpuParticles2D particles;
	/// <summary>
	/// Must be set before the node enters the tree, as _Ready reads it once for the rotation. Its
	/// length scales the speed.
	/// </summary>
	public Vector2 Direc { get; set; }
	public int Damage { get; set; } = 1;


	// Called when the node enters the scene tree for the first time.
	public override void _Ready()
	{
		// Give the bullet the rotation of its direction
		Rotation = Direc.Angle();
		GetNode<Timer>("flighttime").Timeout += onStopMoving;
		sprite = GetNode<Sprite2D>("Sprite2D");
		sprite.Visible = false;
		particles = GetNode<GpuParticles2D>("GPUParticles2D");
	}

	// Called every frame. 'delta' is the elapsed time since the previous frame.
	public override void _Process(double delta)
	{
		// Move the bullet along its direction in a straight line
		if (moving)
		{
			GlobalPosition += Direc * speed * (float)delta;
		}
	}
	/// <summary>
	/// After flighttime ends the bullet stays put with its sprite shown.
	/// </summary>
	public void onStopMoving()
	{
		moving = false;
		sprite.Visible = true;
		particles.Emitting = false;
	}
}
