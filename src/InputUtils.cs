/*
 * Picks aim input for the player. A stick direction wins over the mouse, and any stick deflection
 * also counts as shooting, so a gamepad user fires simply by aiming.
 */
using Godot;

public static class InputUtils
{
    public static Vector2 GetAimVector(Node2D node)
    {
        Vector2 aimVector = Input.GetVector("aim_left", "aim_right", "aim_up", "aim_down");
        if (aimVector != Vector2.Zero)
        {
            return aimVector.Normalized();

        }
        else
        {
            // With no stick input, this aims from the node toward the mouse cursor in global
            // space.
            return (node.GetGlobalMousePosition() - node.GlobalPosition).Normalized();
        }
    }
    public static bool IsShooting()
    {
        if (Input.GetVector("aim_left", "aim_right", "aim_up", "aim_down") != Vector2.Zero)
        {
            return true;
        }
        else
        {
            return Input.IsActionPressed("shoot");
        }
    }
}
