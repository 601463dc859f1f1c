/*
 * Each frame, points the launcher sprite along the aim vector. When shooting input is active and
 * the cooldown has passed, it spawns a rocket at the parent player's position, with damage and
 * scale multiplied by that player's stats. A muzzle light is turned on for each shot and off again
 * after CooldownLicht seconds.
 */
using Godot;
using System;


public partial class RPGLauncher : Node2D
{
	private DateTime LastShot = DateTime.Now;
	private double Cooldown = 2;
	[Export] public PackedScene BulletScene;
	private RPGBullet Bullet;
	private Vector2 LineToMouse;
	private Double CooldownLicht = 0.1;
	private Sprite2D gunsprite;
	private PointLight2D schiesslicht;
	private Vector2 lightpos;

	// Called when the node enters the scene tree for the first time.
	public override void _Ready()
	{
		gunsprite = GetNode<Sprite2D>("gunsprite");
		schiesslicht = GetNode<PointLight2D>("gunsprite/schiesslicht");
		lightpos = schiesslicht.Position;
	}
	
	// Called every frame. 'delta' is the elapsed time since the previous frame.
	public override void _Process(double delta)
	{
		LineToMouse = InputUtils.GetAimVector(this); 
		if (LineToMouse.X < 0)
		{
			schiesslicht.Position = lightpos;
			gunsprite.FlipH = false;
			gunsprite.Rotation = LineToMouse.Angle()-Mathf.Pi;
		}
		else
		{
			
			// When aiming right the sprite is flipped, so the light's X moves 16 units past its
			// stored position, while its Y stays as it is.
			schiesslicht.Position = new Vector2(lightpos.X+16, schiesslicht.Position.Y);
			gunsprite.FlipH = true;
			gunsprite.Rotation = LineToMouse.Angle();
		}
		if (DateTime.Now - LastShot > TimeSpan.FromSeconds(CooldownLicht)) 
		{
			schiesslicht.Enabled = false;
		}
		// RPGAttackSpeed scales the cooldown: a value of 0.5 gives shots at least 1 second apart.
		if (InputUtils.IsShooting() && DateTime.Now - LastShot > TimeSpan.FromSeconds(Cooldown*Globals.Player.RPGAttackSpeed))
		{
			LastShot = DateTime.Now;
			schiesslicht.Enabled = true;
			GetNode<AudioStreamPlayer2D>("GunSound").Play();
			Bullet = (RPGBullet)BulletScene.Instantiate();
			// This requires the launcher's parent to be a player node.
			Bullet.GlobalPosition = GetParent<player>().GlobalPosition;
			Bullet.Damage = (int)(Bullet.Damage * Globals.Player.RPGDamage);
			Bullet.Scale *= Globals.Player.RPGExplosionScale;
            // The rocket is added to the current scene rather than to the launcher, so it does not
            // follow the launcher's later movement.
            GetTree().CurrentScene.AddChild(Bullet);
		}
	}
}
