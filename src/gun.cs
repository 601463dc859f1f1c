/*
 * Each frame turns the gun sprite toward the aim vector, flips it and moves its muzzle light by
 * side, and, while shooting after the scaled cooldown, spawns a bullet at the parent player.
 */
using Godot;
using System;

public partial class gun : Node2D
{
	[Export]
	public PackedScene BulletScene;
	private DateTime LastShot = DateTime.Now;
	[Export]
	private double Cooldown = 1.0;
	private double CooldownLicht = 0.1;
	private Vector2 LineToMouse;

	private Sprite2D gunsprite;
	private PointLight2D schiesslicht;
	private Vector2 lightpos;

	public override void _Ready(){
		gunsprite = GetNode<Sprite2D>("gunsprite");
		schiesslicht = GetNode<PointLight2D>("gunsprite/schiesslicht");
		// Stored so the left-facing case can restore the light, while the right-facing case
		// offsets it 16 units from here.
		lightpos = schiesslicht.Position;
	}

	public override void _Process(double delta)
	{
		LineToMouse = InputUtils.GetAimVector(this);

		if(LineToMouse.X < 0){
			//left
			schiesslicht.Position = lightpos;
			gunsprite.FlipH = false;
			gunsprite.Rotation = LineToMouse.Angle()-Mathf.Pi;
		}else{
			//right
			schiesslicht.Position = schiesslicht.Position with {X = lightpos.X + 16.0f};
			gunsprite.FlipH = true;
			gunsprite.Rotation = LineToMouse.Angle();
		}

		//schiessen
		if(DateTime.Now-LastShot > TimeSpan.FromSeconds(CooldownLicht)){
			// The muzzle light stays on only CooldownLicht seconds after each shot.
			schiesslicht.Enabled = false;
		}

		if(InputUtils.IsShooting() && DateTime.Now-LastShot > TimeSpan.FromSeconds(Cooldown*Globals.Player.GunAttackSpeed)){

			LastShot = DateTime.Now;

			schiesslicht.Enabled = true;

			var bullet = (global::bullet)BulletScene.Instantiate();
			bullet.GlobalPosition = GetParent<player>().GlobalPosition;

			bullet.Scale *= Globals.Player.GunProjectileScale;

			// Added to the current scene rather than the gun, so the bullet doesn't follow the
			// gun's later movement.
			GetTree().CurrentScene.AddChild(bullet);

		}
	}
}
