/*
 * Drives a rapid-fire enemy that follows a navigation path toward the player. Within 150 units,
 * and with a clear raycast line, it stands idle and sprays bullets every quarter second. Each
 * frame _Process walks or shoots, moves, then refreshes the path target every 30 frames. Elites
 * get quadruple max health, double scale and an upgrade on death, but they fire the same as normal
 * ones.
 */
using Godot;
using System;
using tallera.scenes.enemies;

public partial class Eggplant : ElitebleCharacterBody2D
{
	private NavigationAgent2D nav;
	private AnimationPlayer animationPlayer;
	private Sprite2D sprite;
	[Export] private PackedScene bulletScene;
	private RayCast2D rayCast2D;

	private int tick = 0;
	private DateTime lastShot = DateTime.MinValue;
	private double cooldown = 0.25;
	[Export] private float BulletSpeed = 150f;

	public override void _Ready()
	{
		nav = GetNode<NavigationAgent2D>("NavigationAgent2D");
		animationPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
		sprite = GetNode<Sprite2D>("Sprite2D");
		rayCast2D = GetNode<RayCast2D>("RayCast2D");

		nav.TargetPosition = Globals.Player.GlobalPosition;

		if (IsElite)
		{
			AddEliteParticles();
			GetNode<Hurtbox>("Hurtbox").MaxHealth *= 4;
			Scale *= 2;
		}
	}

	public override void _Process(double delta)
	{
		var dir = ToLocal(nav.GetNextPathPosition()).Normalized();
		if (nav.DistanceToTarget() > 150 || !IsSightClear())
		{
			// нативная физика
			Velocity = dir * 30;

			if (animationPlayer.CurrentAnimation != "walk")
				animationPlayer.Play("walk");

			sprite.FlipH = Velocity.X > 0;
		}
		else
		{
			Velocity = Vector2.Zero;

			if (animationPlayer.CurrentAnimation != "idle")
				animationPlayer.Play("idle");

			if (lastShot + TimeSpan.FromSeconds(cooldown) < DateTime.Now)
			{
				lastShot = DateTime.Now;
				var bullet = (EnemyBullet)bulletScene.Instantiate();
				bullet.GlobalPosition = GlobalPosition;
				bullet.Direc = (Globals.Player.GlobalPosition - GlobalPosition).Normalized();
				bullet.speed = BulletSpeed;
				// NextDouble is in [0, 1), so jitter falls in (-0.4, 0.4] radians; for example,
				// 0.25 gives 0.4 - 0.2 = 0.2, which rotates the aim about 11 degrees.
				double jitter = 0.4 - new Random().NextDouble() * 0.8;
				bullet.Direc = bullet.Direc.Rotated((float)jitter);
				GetTree().CurrentScene.AddChild(bullet);
			}
		}

		MoveAndSlide();

		// обновлять цель каждую 30 tick (половину секунды)
		if (tick % 30 == 0)	
		{
			nav.TargetPosition = Globals.Player.GlobalPosition;
		}

		// Incrementing after the check makes ticks 0, 30 and 60 refresh the target, so the
		// interval is counted in frames, not seconds.
		tick++;
	}

	private bool IsSightClear()
	{
		rayCast2D.TargetPosition = ToLocal(Globals.Player.GlobalPosition);
		rayCast2D.ForceRaycastUpdate();
		return !rayCast2D.IsColliding();
	}

	public void onDestroyed(Color color)
	{
		this.Die(color);

		if (IsElite)
		{
			SpawnUpgrade();
		}
	}
}
