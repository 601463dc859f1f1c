/*
 * Turns a gun sprite toward the aim vector each frame and fires a fan of pellets while shooting
 * input is held and the cooldown has passed. _Ready caches the sprite, its muzzle light and the
 * light's starting offset, and _Process flips and rotates them. It spawns pellets into the current
 * scene at the parent player's position, and LastShot times both the muzzle flash and the fire
 * cooldown.
 */
using Godot;
using System;
using tallera.interfaces;

public partial class Shotgun : Node2D
{

	[Export] public PackedScene BulletScene;
	/// <summary>
	/// Angle step between pellets; the default 2π/32 is π/16 radians.
	/// </summary>
	[Export] private float SpreadAngle = (float)((2*Math.PI)/32);
	private DateTime LastShot = DateTime.Now;
	
	private Vector2 LineToMouse;
	private int NumberOfBullets = 5;
	private Vector2 Direc;
	[Export] private double Cooldown = 0.8;
	private double CooldownLicht = 0.1;
	private Sprite2D gunsprite;
	private PointLight2D schiesslicht;
	private Vector2 lightpos;
	public override void _Ready()
	{
		gunsprite = GetNode<Sprite2D>("gunsprite");
		schiesslicht = GetNode<PointLight2D>("gunsprite/schiesslicht");
		lightpos = schiesslicht.Position;
	}
	
	public override void _Process(double delta)
	{

		LineToMouse = InputUtils.GetAimVector(this);
		
		// Aiming right flips the sprite, so the light shifts 16 pixels from its stored spot to
		// stay at the muzzle.
		if (LineToMouse.X > 0)
		{
			schiesslicht.Position = new Vector2 {
				X = lightpos.X + 16,
				Y = schiesslicht.Position.Y,
			};
			gunsprite.FlipH = true;
			gunsprite.Rotation = LineToMouse.Angle();
		}
		else
		{
			schiesslicht.Position = lightpos;
			gunsprite.FlipH = false;
			// The unflipped sprite points left, so subtracting π keeps it from turning upside
			// down.
			gunsprite.Rotation = LineToMouse.Angle() - (float)(Math.PI);
		}
		// The muzzle light stays lit for CooldownLicht seconds after each shot.
		if (DateTime.Now - LastShot > TimeSpan.FromSeconds(CooldownLicht))
		{
			schiesslicht.Enabled = false;
		}
		
		// The interval is Cooldown times the player's multiplier, so 0.8 × 0.5 waits 0.4 seconds.
		if (InputUtils.IsShooting() && DateTime.Now - LastShot > TimeSpan.FromSeconds(Cooldown * Globals.Player.ShotgunAttackSpeed))
		{
			LastShot = DateTime.Now;
			
			schiesslicht.Enabled = true;
			
			Direc = InputUtils.GetAimVector(this);
			for (var i=0; i < NumberOfBullets + Globals.Player.ExtraShotgunBullets; i++)
			{
				var NewPellet = (ShotgunBullet)BulletScene.Instantiate();
				NewPellet.Scale *= Globals.Player.ShotgunProjectileScale;
				NewPellet.GlobalPosition = GetParent<player>().GlobalPosition;
				if (i == 0)
				{
					NewPellet.Direc = Direc;
				}
				if (i%2 != 0) {
					// Odd pellets turn by +SpreadAngle·i/2 and even ones by the negative, so i=1
					// is at +0.5 steps, i=2 at −1 and i=3 at +1.5; i=0 gets zero rotation.
					NewPellet.Direc = Direc.Rotated(SpreadAngle * i/2);
				}
				if (i%2 == 0) {
					NewPellet.Direc = Direc.Rotated(-SpreadAngle * i/2);
				}
				GetTree().CurrentScene.AddChild(NewPellet);
			}
		}
	}
}
