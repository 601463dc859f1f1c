/*
 * Short-lived area: each entering Hurtbox gains one MaxHealth, capped at MaxMaxHealth, until the
 * child Timer times out and frees the node.
 */
using Godot;

public partial class Healingzone : Area2D
{
	public override void _Ready()
	{
		AreaEntered +=onAreaEntered;
		Scale = Vector2.One;
		GetNode<Timer>("Timer").Timeout +=onTimeout;
		GetNode<Timer>("Timer").Start();
	}
	public void onTimeout()
	{
		QueueFree();
	}

	public override void _Process(double delta)
	{
	}

public void onAreaEntered(Area2D area)
	{	if(area is Hurtbox hurtbox)
		{
			
		if(hurtbox.MaxHealth < hurtbox.MaxMaxHealth){
			hurtbox.MaxHealth++;
		}
		
		}
	}
}
