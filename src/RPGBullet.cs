using Godot;
using System;
using System.Threading.Tasks;
using tallera.interfaces;

public partial class RPGBullet : Area2D, Damaging
{
	private float Speed;
	public Vector2 Direc {get; set;}
	public int Damage  { get; set; } = 10;
	
	// Called when the node enters the scene tree for the first time.
	public override void _Ready()
	{
		// Collision layer and mask are set to 1 only when this timer fires, so the rocket cannot
		// register hits before then.
		GetNode<Timer>("collisionchange").Timeout += onChangeCollisionLayer;
		BodyEntered += onHit;
		GetNode<GpuParticles2D>("GPUParticles2D").Finished += onParticlesDone;
		Direc = InputUtils.GetAimVector(this);
		GetNode<Sprite2D>("Sprite2D").Rotation = Direc.Angle();
		Speed = 400;
	}

	private void onHit(Node2D body)
	{
		if (body is not player && !GetNode<Timer>("ExplosionTimer").IsStopped()) 
		{
			// Hitting anything other than the player explodes the rocket at once, unless it has
			// exploded already; stopping the timer keeps it from exploding a second time.
			_on_RPG_explosion_timer_timeout();
			GetNode<Timer>("ExplosionTimer").Stop();
		}
	}
	
	// Called every frame. 'delta' is the elapsed time since the previous frame.
	public override void _Process(double delta)
	{
		GlobalPosition += Direc*Speed*(float)delta;
	}

	public async void _on_RPG_explosion_timer_timeout()
	{
		GetNode<AudioStreamPlayer2D>("ExplosionSound").Play();
		Direc = Vector2.Zero;
		GetNode<Sprite2D>("Sprite2D").Visible = false;
		// Scaling the shape twelvefold turns the rocket's hit area into the blast area.
		GetNode<CollisionShape2D>("CollisionShape2D").Scale = new Vector2(12, 12);
		GetNode<GpuParticles2D>("GPUParticles2D").Emitting = true;
		// The enlarged area stays live for 100 ms, then both layer and mask drop to 0 so the blast
		// stops hitting.
		await Task.Delay(100);
		CollisionLayer = 0;
		CollisionMask = 0;

	}

	public void onParticlesDone() 
	{
		// The node lives until the explosion particles finish, so the sound and particles play out
		// before it is freed.
		QueueFree();
	}

	public void onChangeCollisionLayer()
	{
		CollisionLayer = 1;
		CollisionMask = 1;
	}

}
