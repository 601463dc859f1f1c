/*
 * Chases the player and, once within 25 units, plays a "peel" animation that ends with a damaging
 * burst and particles. Regular oranges then hide, drop all collision and free themselves when the
 * particles finish. Elites are smaller, have eight times the health, move 1.5 times faster,
 * survive the burst and resume chasing. The target is refreshed from the player's position every
 * 30 frames.
 */
using Godot;
using tallera.scenes.enemies;
using static Godot.Variant.Type;
using System;
using static Godot.Vector2;

public partial class Orange : ElitebleCharacterBody2D
{
    private NavigationAgent2D nav;
    private AnimationPlayer animationPlayer;
    private Sprite2D sprite;
    int tick = 0;
    /// <summary>
    /// Base speed multiplier; _Ready raises it to 1.5 for elites.
    /// </summary>
    float speed = 1;
    DateTime lastShot = DateTime.MinValue;
    private double cooldown = 0.5;
    /// <summary>
    /// Latched true when the peel starts; it blocks movement until an elite's particles finish.
    /// </summary>
    private bool exploding = false;
    private GpuParticles2D gpuParticles2D;

    private Hurtbox hurtbox;
    private DamagingBox damagingBox;

    // Called when the node enters the scene tree for the first time.
    public override void _Ready()
    {
        nav = GetNode<NavigationAgent2D>("NavigationAgent2D");
        animationPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
        sprite = GetNode<Sprite2D>("Sprite2D");
        nav.TargetPosition = Globals.Player.GlobalPosition;
        gpuParticles2D = GetNode<GpuParticles2D>("GPUParticles2D");


        hurtbox = GetNode<Hurtbox>("Hurtbox");

        damagingBox = GetNode<DamagingBox>("DamagingBox");

        hurtbox.HurtboxDamaged += OnDamaged;
        hurtbox.HurtboxDestroyed += onDestroyed;

        if (IsElite)
        {
            sprite.Scale *= .5f;
            hurtbox.Scale *= .5f;
            hurtbox.MaxHealth *= 8;
            hurtbox.Score = 30;
            speed = 1.5f;
            AddEliteParticles();
        }
    }

    // Called every frame. 'delta' is the elapsed time since the previous frame.
    public override void _Process(double delta)
    {
        Vector2 dir = ToLocal(nav.GetNextPathPosition()).Normalized();

        if (nav.DistanceToTarget() > 25 && !exploding)
        {
            // Speeds up near the target: an elite within 100 units moves at 100 × 1.5 × 1.5 = 225.
            float speedMulti = nav.DistanceToTarget() < 100 ? 1.5f : 1;

            Velocity = dir * 100 * speedMulti * speed;
            if (animationPlayer.CurrentAnimation != "walk")
                animationPlayer.Play("walk");
            sprite.FlipH = Velocity.X > 0;
        }
        else if (!exploding)
        {
            Velocity = Zero;
            // Entered only once per explosion; later frames match neither branch, so Velocity
            // stays zero.
            exploding = true;
            animationPlayer.Play("peel");
        }

        MoveAndSlide();

        if (tick % 30 == 0)
        {
            nav.TargetPosition = Globals.Player.GlobalPosition;
        }
        tick++;
    }

    public void onDestroyed(Color color)
    {
        // A regular orange destroyed mid-explosion skips Die, and its removal is left to
        // onParticlesDone.
        if (!exploding || IsElite)
            this.Die(color);
        if (IsElite)
        {
            SpawnUpgrade();
        }
    }

    public void onAnimationFinished(StringName animationName)
    {
        if (animationName != "peel") return;

        damagingBox.Trigger();
        gpuParticles2D.Emitting= true;

        if (IsElite)
        {
            return;
        }

        sprite.Visible = false;

        // Clearing every layer and mask keeps the hidden orange from colliding or being hit while
        // its particles play.
        CollisionLayer = 0;
        CollisionMask = 0;
        hurtbox.CollisionLayer = 0;
        hurtbox.CollisionMask = 0;
    }

    public void onParticlesDone()
    {
        if (IsElite)
        {
            // Resetting the latch lets an elite chase again after each burst.
            exploding = false;
            return;
        }

        QueueFree();
    }

    public void OnDamaged(int damage)
    {
    }
}
