/*
 * Replaces a node with a particle burst in the given color, placed at the node's global position.
 */
using Godot;

public static class Node2DExtensions
{
	public static void Die(this Node2D node, Color particleColor) {
		var particleInstance = (DeathParticles)GD.Load<PackedScene>("res://scenes/DeathParticles.tscn").Instantiate();
		particleInstance.GlobalPosition = node.GlobalPosition;
		particleInstance.ProcessMaterial.Set("color", particleColor);
		// The particles go under the current scene, not the node, so they survive the node's
		// QueueFree.
		node.GetTree().CurrentScene.AddChild(particleInstance);
		node.QueueFree();
	}
}
