/*
 * Walks toward another member of the "enemies" group and, every three seconds, emits particles and
 * spawns a healing zone as its own child. _Ready caches child nodes, picks an initial target and
 * subscribes to the hurtbox's destruction. _Process moves toward the target, switches between walk
 * and idle animations, and refreshes the group and target every 30 frames.
 */
using Godot;
using tallera.scenes.enemies;
using static Godot.Variant.Type;
using System;
using static Godot.Vector2;

public partial class Lettuce : CharacterBody2D
{
    private NavigationAgent2D nav;
    private AnimationPlayer animationPlayer;
    private Sprite2D sprite;
    [Export] private PackedScene bulletScene;
    private RayCast2D rayCast2D;
    [Export] private float BulletSpeed = 150;

    /// <summary>
    /// Counts processed frames, so the target refresh runs on frame 0, 30, 60 and so on.
    /// </summary>
    int tick = 0;
    /// <summary>
    /// Starting at DateTime.MinValue makes the first cooldown check pass, so a healing zone spawns
    /// on the first processed frame.
    /// </summary>
    DateTime lastShot = DateTime.MinValue;
    private double cooldown = 3;

    public Godot.Collections.Array<Node> enemies;

	// Called when the node enters the scene tree for the first time.
	public override void _Ready()
	{
        nav = GetNode<NavigationAgent2D>("NavigationAgent2D");
        animationPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
	    sprite = GetNode<Sprite2D>("Sprite2D");
	    rayCast2D = GetNode<RayCast2D>("RayCast2D");
        enemies = GetTree().GetNodesInGroup("enemies");
        
        // Skips this node when it is first in the group: with [this, A] index 1 picks A, and with
        // [A, this] index 0 picks A; if this node is the only member, it targets itself.
        if (enemies.Count > 0) nav.TargetPosition = ((Node2D)enemies[enemies[0] == this && enemies.Count > 1 ? 1 : 0]).GlobalPosition;
      
        GetNode<Hurtbox>("Hurtbox").HurtboxDestroyed += onDestroyed;
    }

    // Called every frame. 'delta' is the elapsed time since the previous frame.
    public override void _Process(double delta)
	{
        // Direction from this node toward the next path point, normalized so the speed below is
        // exactly 35.
        Vector2 dir = ToLocal(nav.GetNextPathPosition()).Normalized();

        if (nav.DistanceToTarget() > 50)
        {
            Velocity = dir * 35;

            if (animationPlayer.CurrentAnimation != "walk")
                animationPlayer.Play("walk");
		    // Flips the sprite when it is moving right.
		    sprite.FlipH = Velocity.X > 0;
        }
        else
        {
            Velocity = Zero;
            if (animationPlayer.CurrentAnimation != "idle")
                animationPlayer.Play("idle");
        }

        // Uses wall-clock time rather than delta, so the three-second cooldown does not depend on
        // frame rate.
        if (lastShot + TimeSpan.FromSeconds(cooldown) < DateTime.Now)
        {
            lastShot = DateTime.Now;
            GetNode<GpuParticles2D>("GPUParticles2D").Emitting = true;

            Node healingZone = GD.Load<PackedScene>("res://Healingzone.tscn").Instantiate();
            // Adding the zone as a child means it is removed together with this node.
            AddChild(healingZone);
        }

        MoveAndSlide();

        if (tick % 30 == 0)
        {
            // The group is re-read because enemies are spawned and freed; the first member other
            // than this node itself is followed.
            enemies = GetTree().GetNodesInGroup("enemies");
            if (enemies.Count > 0)
            {
                nav.TargetPosition = ((Node2D)enemies[enemies[0] == this && enemies.Count > 1 ? 1 : 0]).GlobalPosition;
            }
        }
        tick++;
    }

    public void onDestroyed(Color color)
    {
        this.Die(color);
    }
}
