/*
 * An enemy that follows the player along a navigation path. Once it is in range and in sight, it
 * drifts in a random wander direction while firing a full ring of bullets. _Ready connects hurtbox
 * destruction to onDestroyed and the wander timer to onChangeWanderDir, and gives elites four
 * times the health, double size and 16 shots. WanderDir stays zero until the timer first fires, so
 * the enemy stands still while shooting until then. The path target is refreshed every 30th frame,
 * as in _Process below.
 */
using Godot;
using System;
using tallera.scenes.enemies;

public partial class Pomegrenate : ElitebleCharacterBody2D
{
	int tick = 0;
	private NavigationAgent2D nav;
	private AnimationPlayer animationPlayer;
	private Sprite2D sprite;
	private DateTime lastShot = DateTime.MinValue;

	[Export]
	public PackedScene bulletScene;
	private RayCast2D rayCast2D;
	private double cooldown = 1f;
	private Vector2 WanderDir;
	[Export]
	private int NumberOfShots = 8;
	[Export]
	private float BulletSpeed = 150f;

	public override void _Ready()
	{
		GetNode<Hurtbox>("Hurtbox").HurtboxDestroyed += onDestroyed;
		nav = GetNode<NavigationAgent2D>("NavigationAgent2D");
		animationPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
		sprite = GetNode<Sprite2D>("Sprite2D");
		rayCast2D = GetNode<RayCast2D>("RayCast2D");
		nav.TargetPosition = Globals.Player.GlobalPosition;
		GetNode<Timer>("WanderTimer").Timeout += onChangeWanderDir;
		if (IsElite)
		{
			AddEliteParticles();
			GetNode<Hurtbox>("Hurtbox").MaxHealth *= 4;
			Scale *= 2;
			NumberOfShots = 16;
		}
	}

	public override void _Process(double delta)
	{
		var dir = ToLocal(nav.GetNextPathPosition()).Normalized();
		// It keeps walking toward the target while more than 150 units away or while the ray to
		// the player is blocked.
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
			Velocity = WanderDir * 35;
			if (animationPlayer.CurrentAnimation != "walk")
				animationPlayer.Play("walk");
			sprite.FlipH = Velocity.X > 0;
			// Each volley is at least one second after the previous one. Because lastShot starts
			// at MinValue, the first volley is immediate.
			if (lastShot + TimeSpan.FromSeconds(cooldown) < DateTime.Now)
			{
				lastShot = DateTime.Now;
				// ROT spreads the bullets evenly over a full circle. With 8 shots it is π/4 (45°),
				// and with 16 it is π/8. Bullet 0 aims straight at the player.
				var ROT = (2 * MathF.PI) / NumberOfShots;
				for (int i = 0;i<NumberOfShots;i++)
				{
					EnemyBullet Bullet = (EnemyBullet)bulletScene.Instantiate();
					Bullet.GlobalPosition = GlobalPosition;
					Bullet.Direc = (Globals.Player.GlobalPosition - GlobalPosition).Normalized();
					Bullet.Direc = Bullet.Direc.Rotated(ROT * i);
					Bullet.speed = BulletSpeed;
					GetTree().CurrentScene.AddChild(Bullet);
				}
			}
		}
		MoveAndSlide();
		if (tick % 30 == 0)
		{
			nav.TargetPosition = Globals.Player.GlobalPosition;
		}
		tick++;
	}
	public void onChangeWanderDir()
	{
		// NextInt64(-1, 2) yields -1, 0 or 1 for each axis, giving one of eight directions or
		// zero. For example, (1, 1) normalizes to about (0.707, 0.707), so diagonal drift matches
		// straight speed, and (0, 0) leaves the enemy standing.
		WanderDir = new Vector2(new Random().NextInt64(-1, 2), new Random().NextInt64(-1, 2)).Normalized();
	}
	private bool IsSightClear()
	{
		rayCast2D.TargetPosition = ToLocal(Globals.Player.GlobalPosition);
		rayCast2D.ForceRaycastUpdate();
		return !rayCast2D.IsColliding();
	}

	/// <summary>
	/// This handler runs when the hurtbox reports destruction. Elites drop an upgrade before dying
	/// with the given color.
	/// </summary>
	public void onDestroyed(Color color)
	{
		if (IsElite)
		{
			SpawnUpgrade();
		}
		this.Die(color);
	}
}
