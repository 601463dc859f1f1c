/*
 * Records whether an area parented by a player node overlaps this box; Trigger emits PlayerHurt
 * with Damage only during that overlap.
 */
using Godot;

public partial class DamagingBox : Area2D {
	[Export] public int Damage { get; set; }
	private bool isColliding = false;

	public void Trigger() {
		if (isColliding)
			Globals.Player.EmitSignal("PlayerHurt", Damage);
	}

	public void AreaEntered(Area2D area) {
		if (area.GetParent() is player) {
			isColliding = true;
		}
	}

	public void AreaExited(Area2D area) {
		if (area.GetParent() is player) {
			isColliding = false;
		}
	}
}
