/*
 * An enemy that walks toward the player along a navigation path, then stops and fires single aimed
 * bullets once it is close and nothing blocks its view. _Ready caches its child nodes and, for
 * elites, boosts size, health, score and fire rate. _Process decides each frame between walking
 * and shooting, then moves the body. Every 30th frame it points the path at the player's current
 * position. Shots are spaced by wall-clock time, not by frame delta.
 */
using Godot;
using System;
using tallera.scenes.enemies;

public partial class Pepper : ElitebleCharacterBody2D
{
	int tick = 0;
	private NavigationAgent2D nav;
	private AnimationPlayer animationPlayer;
	private Sprite2D sprite;
	private DateTime lastShot = DateTime.MinValue;
	[Export]
	private PackedScene bulletScene;
	private RayCast2D rayCast2D;
	private double cooldown = 0.5;
	[Export]
	private float BulletSpeed = 150f;

	public override void _Ready()
	{
		nav = GetNode<NavigationAgent2D>("NavigationAgent2D");
		animationPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
		sprite = GetNode<Sprite2D>("Sprite2D");
		rayCast2D = GetNode<RayCast2D>("RayCast2D");
		nav.TargetPosition = Globals.Player.GlobalPosition;
		if (IsElite)
		{
			Scale *= 1.5f;
			GetNode<Hurtbox>("Hurtbox").MaxHealth *= 4;
			GetNode<Hurtbox>("Hurtbox").Score = 30;
			AddEliteParticles();
			cooldown /= 2;
		}
	}

	public override void _Process(double delta)
	{
		var dir = ToLocal(nav.GetNextPathPosition()).Normalized();
		// It walks while more than 150 units from the target or while the ray to the player hits
		// something. It only stops to fire when it is both near and in sight.
		if (nav.DistanceToTarget() > 150 || !IsSightClear())
		{
			//run towards
			Velocity = dir * 35;
			if (animationPlayer.CurrentAnimation != "walk")
				animationPlayer.Play("walk");
			sprite.FlipH = Velocity.X > 0;
		}
		else
		{
			//shoot 
			Velocity = Vector2.Zero;
			if (animationPlayer.CurrentAnimation != "idle")
				animationPlayer.Play("idle");
			// This allows one bullet per cooldown: 0.5 s, or 0.25 s for elites. Because lastShot
			// starts at MinValue, the first shot fires at once.
			if (lastShot + TimeSpan.FromSeconds(cooldown) < DateTime.Now)
			{
				lastShot = DateTime.Now;
				EnemyBullet Bullet = (EnemyBullet)bulletScene.Instantiate();
				if (IsElite)
				{
					Bullet.Scale *= 2;
					Bullet.Damage *= 2;
					Bullet.speed = BulletSpeed;
				}
				Bullet.GlobalPosition = GlobalPosition;
				Bullet.Direc = (Globals.Player.GlobalPosition - GlobalPosition).Normalized();
				// NextDouble is in [0, 1), so jitter lies in (-0.2, 0.2] radians, about ±11
				// degrees around the direct aim.
				var jitter = 0.2 - new Random().NextDouble() * 0.4;
				Bullet.Direc = Bullet.Direc.Rotated((float)jitter);
				GetTree().CurrentScene.AddChild(Bullet);
			}
		}
		MoveAndSlide();
		// The path is replanned on frame 0 and then only every 30th frame.
		if (tick % 30 == 0)
		{
			nav.TargetPosition = Globals.Player.GlobalPosition;
		}
		tick++;
	}
	private bool IsSightClear()
	{
		// The ray's target is in local coordinates. Forcing the update makes IsColliding reflect
		// this target now rather than after the next physics step.
		rayCast2D.TargetPosition = ToLocal(Globals.Player.GlobalPosition);
		rayCast2D.ForceRaycastUpdate();
		return !rayCast2D.IsColliding();
	}

	public void onDestroyed(Color color)
	{
		if (IsElite)
		{
			SpawnUpgrade();
		}
		this.Die(color);
	}
}
