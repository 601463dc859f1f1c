/*
 * Player body: each frame it moves by the four move actions times Speed, it takes damage through
 * its own PlayerHurt signal, and it swaps weapons from pickups. Area hits are routed through
 * onAreaEntered. DamagingPlayer areas hurt the player and are freed. RPGBullet hits hurt only
 * while RPGSelfDamage is true. Weapon pickups replace the Gun child with a new instance from
 * Registry.Guns. Health starts at MaxHealth in _Ready, and reaching zero or below asks for the
 * game over scene.
 */
using Godot;
using System.Collections.Generic;
using tallera;
using tallera.interfaces;
using tallera.scenes.Upgrades;

public partial class player : CharacterBody2D
{
	[Export] public int MaxHealth = 100;
	public int Health;
	[Export] public float Speed = 100;

	// Changed by upgrades; each starts neutral.
	public int ExtraShotgunBullets = 0;
	public float RPGExplosionScale = 1;
	public float GunProjectileScale = 1;
	public float ShotgunProjectileScale = 1;
	public float MinigunProjectileScale = 1;
	public float GunAttackSpeed = 1;
	public float ShotgunAttackSpeed = 1;
	public float RPGAttackSpeed = 1;
	public float RPGDamage = 1;
	public bool RPGSelfDamage = true;
	public List<UpgradeType> Upgrades = new();

	/// <summary>
	/// The Registry key of the held gun, for the HUD's icon.
	/// </summary>
	public string CurrentGun = "Gun";
	private Node2D weapon;

	[Signal]
	public delegate void PlayerHurtEventHandler(int damage);

	public override void _Ready()
	{
		Globals.Player = this;
		Health = MaxHealth;
		weapon = GetNode<Node2D>("Gun");
		PlayerHurt += onPlayerHurt;
		GetNode<Area2D>("Area2D").AreaEntered += onAreaEntered;
	}

	public override void _Process(double delta)
	{
		// GetVector caps the length at 1, so a diagonal press still moves at Speed, 100 units a
		// second by default, not about 141.
		Velocity = Input.GetVector("move_left", "move_right", "move_up", "move_down") * Speed;
		MoveAndSlide();
	}

	public void onPlayerHurt(int damage)
	{
		Health -= damage;
		if (Health <= 0)
		{
			// The scene change only takes effect at the end of the frame, so later hits in the
			// same frame still lower Health.
			GetTree().ChangeSceneToFile("res://scenes/Gui/Gameover.tscn");
		}
	}

	public void onAreaEntered(Area2D area)
	{
		if (area is DamagingPlayer damaging)
		{
			EmitSignal(SignalName.PlayerHurt, damaging.Damage);
			area.QueueFree();
		}
		else if (area is RPGBullet rocket && RPGSelfDamage)
		{
			EmitSignal(SignalName.PlayerHurt, rocket.Damage);
		}
		else if (area is Pickup pickup && pickup.IsWeapon)
		{
			// The weapons find the player as their parent.
			weapon.QueueFree();
			// The pickup's PickupType is the key here and also becomes CurrentGun, so the HUD
			// shows the matching icon.
			weapon = Registry.Guns[pickup.PickupType].Instantiate<Node2D>();
			AddChild(weapon);
			CurrentGun = pickup.PickupType;
			pickup.QueueFree();
		}
	}
}
