/*
 * Moves an Area2D along Direc at speed units per second each frame, freeing it once it touches any
 * StaticBody2D.
 */
using Godot;
using tallera.interfaces;

public partial class EnemyBullet : Area2D,DamagingPlayer,IBullet
{
    public int Damage { get; set; } = 1;
    public float speed = 150f;
    public Vector2 Direc { get; set; }

    public override void _Ready()
    {
        BodyEntered += (node) => {
            if(node is StaticBody2D) {
                QueueFree();
            }
        };
    }

    public override void _Process(double delta)
    {
        // Direc's length scales the speed; a zero vector leaves it still.
        GlobalPosition += Direc * speed * (float)delta;
    }
}
