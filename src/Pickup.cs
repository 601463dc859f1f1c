/*
 * Floating Area2D pickup that shows its exported texture on the FloatingItem child sprite.
 */
using Godot;
public partial class Pickup : Area2D
{
	[Export]
	public string PickupType;
    [Export]
    public bool IsWeapon = false;
    [Export]
    public Texture2D PickupTexture;
	public override void _Ready()
	{
        Sprite2D sprite = GetNode<Sprite2D>("FloatingItem");
        sprite.Texture = PickupTexture;
	}
	public override void _Process(double delta)
	{

	}
}
