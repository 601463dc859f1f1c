/*
 * Drives a gun that fires faster the longer fire input is held. Each frame it turns the sprite
 * toward the aim, ramps SpeedMultiplier while shooting and resets it after a pause. When the
 * shortened cooldown has elapsed, it spawns a bullet scene with a little random spread. Bullets
 * are added to the current scene, not to the gun, so they keep moving on their own after being
 * fired.
 */
using Godot;
using System;

public partial class Minigun : Node2D
{
    /// <summary>
    /// Shared clock for the fire interval, the muzzle-light timeout and the ramp reset.
    /// </summary>
    private DateTime LastShot = DateTime.Now;
    [Export]
    private double Cooldown = 0.3;
    private double CooldownLicht = 0.1;
    [Export]
    private int Damage = 1;
    [Export]
    public PackedScene BulletScene;
    private bullet bullet;
    private Vector2 LineToMouse;
    private Sprite2D gunsprite;
    private PointLight2D schiesslicht;
    private Vector2 lightpos;
    private float SpeedMultiplier = 1;
    private float spread = 0.6f;
    // Called when the node enters the scene tree for the first time.
    public override void _Ready()
    {
        gunsprite = GetNode<Sprite2D>("gunsprite");
        schiesslicht = GetNode<PointLight2D>("gunsprite/schiesslicht");
        // The light's original offset is kept because the right-facing branch rebuilds its X from
        // it each frame.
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
            // Aiming left, subtracting pi keeps the unflipped sprite upright instead of turning it
            // upside down.
            gunsprite.Rotation = LineToMouse.Angle() - Mathf.Pi;
        }
        else
        {
            schiesslicht.Position = schiesslicht.Position with { X = lightpos.X + 16 };
            gunsprite.FlipH = true;
            gunsprite.Rotation = LineToMouse.Angle();
        }
        // The muzzle flash shortens with the ramp; at multiplier 2 it lasts 0.05 s.
        if (DateTime.Now - LastShot > TimeSpan.FromSeconds(CooldownLicht / SpeedMultiplier))
        {
            schiesslicht.Enabled = false;
        }
        if (InputUtils.IsShooting() & SpeedMultiplier < 4)
        {
            // The ramp is per frame, so it depends on frame rate; growth stops once the value
            // reaches 4.
            SpeedMultiplier += 0.02f;
        }
        if (DateTime.Now - LastShot > TimeSpan.FromSeconds(Cooldown))
        {
            // A pause longer than Cooldown (0.3 s) drops fire back to base rate.
            SpeedMultiplier = 1f;
        }
        // The interval is Cooldown / SpeedMultiplier: 0.3 s at 1, about 0.075 s at 4.
        if (InputUtils.IsShooting() && DateTime.Now - LastShot > TimeSpan.FromSeconds(Cooldown / SpeedMultiplier))
        {

            LastShot = DateTime.Now;
            schiesslicht.Enabled = true;
            // store bullet in node
            this.bullet = BulletScene.Instantiate<bullet>();
            // Get the aim direction from stick or mouse


            Vector2 AimVector = InputUtils.GetAimVector(this);
            // get a random rotation angle between -0.15 and +0.15
            double randomAngle = 0.15 - new Random().NextDouble() * 0.3;
            // The offset lies between -0.15 and +0.15 radians, roughly ±8.6 degrees.
            AimVector = AimVector.Rotated((float)randomAngle);
            this.bullet.Direc = AimVector;
            this.bullet.GlobalPosition = GlobalPosition;
            // Set bullet speed
            this.bullet.Speed = 300f;
            this.bullet.Damage = Damage;
            this.bullet.Scale *= Globals.Player.MinigunProjectileScale;
            this.bullet.GlobalPosition = GetParent<player>().GlobalPosition;
            GetTree().CurrentScene.AddChild(this.bullet);
        }
    }
}
