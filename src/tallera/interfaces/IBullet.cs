/*
 * Exposes a settable Vector2 Direc property for bullet types.
 */
using Godot;

namespace tallera.interfaces;

public interface IBullet
{
    public Vector2 Direc { get; set; }
}
