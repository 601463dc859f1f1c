/*
 * Bobs the sprite between y -2 and 2; its Shadow child grows and darkens as it sinks, shrinking
 * and fading as it rises.
 */
using Godot;

public partial class FloatingItem : Sprite2D
{
	bool bounceDown = true;
	Sprite2D shadow;


	public override void _Ready()
	{
		shadow = (Sprite2D)GetNode("Shadow");
	}

	public override void _Process(double delta)
	{
		if (bounceDown)
		{
			// Vector2.Up is (0, -1), so y grows 0.02 per frame; the shadow's opposite local step
			// offsets the parent's move on screen.
			Position -= 0.02f * Vector2.Up;
			shadow.Position += 0.02f * Vector2.Up;
			shadow.SelfModulate = new Color(shadow.SelfModulate, shadow.SelfModulate.A + 0.001f);
			shadow.Scale = new Vector2(shadow.Scale.X + 0.001f, shadow.Scale.Y + 0.001f);
		}
		else
		{
			Position += 0.02f * Vector2.Up;
			shadow.Position -= 0.02f * Vector2.Up;
			shadow.SelfModulate = new Color(shadow.SelfModulate, shadow.SelfModulate.A - 0.001f);
			shadow.Scale = new Vector2(shadow.Scale.X - 0.001f, shadow.Scale.Y - 0.001f);
		}

		if (Position.Y < -2)
		{
			bounceDown = true;
		}

		if (Position.Y > 2)
		{
			bounceDown = false;
		}


	}
}
