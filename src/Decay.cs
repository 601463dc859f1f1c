/*
 * On timeout, frees this timer's parent node, which takes the timer with it.
 */
using Godot;

public partial class Decay : Timer {
	public void onTimeout() {
		GetParent().QueueFree();
	}
}
