/*
 * Drives a ranged enemy that follows a navigation path toward the player. Within 150 units, and
 * with a clear raycast to the player, it stands idle and fires on a two-second cooldown. Each
 * frame _Process either walks or shoots, then moves, then refreshes the path target every 30
 * frames. Elites get quadruple max health, double scale, an extra bullet fired directly away from
 * the player, and an upgrade on death.
 */
using Godot;
using System;
using tallera.scenes.enemies;

public partial class Avocado : ElitebleCharacterBody2D
{
	private NavigationAgent2D nav;
	private AnimationPlayer animationPlayer;
	private Sprite2D sprite;
	[Export] private PackedScene bulletScene;
	private RayCast2D rayCast2D;

	private int tick = 0;
	/// <summary>
	/// MinValue lets the first cooldown check pass, so the first shot fires as soon as the enemy is
	/// in range.
	/// </summary>
	private DateTime lastShot = DateTime.MinValue;
	private double cooldown = 2;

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
			Velocity = dir * 35;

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
				var bullet = (VomitBullet)bulletScene.Instantiate();
				bullet.GlobalPosition = GlobalPosition;
				bullet.Direc = (Globals.Player.GlobalPosition - GlobalPosition).Normalized();
				GetTree().CurrentScene.AddChild(bullet);

				if (IsElite)
				{
					bullet = (VomitBullet)bulletScene.Instantiate();
					bullet.GlobalPosition = GlobalPosition;
					bullet.Direc = (Globals.Player.GlobalPosition - GlobalPosition).Normalized() * -1;
					GetTree().CurrentScene.AddChild(bullet);
				}
			}
		}

		MoveAndSlide();

		// обновлять цель каждую 30 tick (половину секунды)
		if (tick % 30 == 0)	
		{
			nav.TargetPosition = Globals.Player.GlobalPosition;
		}

		tick++;
	}

	private bool IsSightClear()
	{
		// Converting to local space aims the ray from this enemy at the player, and forcing the
		// update gives a result for this frame rather than the last physics step.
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
