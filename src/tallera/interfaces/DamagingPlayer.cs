/*
 * Same integer Damage contract as Damaging, under its own type.
 */
using Godot;

namespace tallera.interfaces;

public interface DamagingPlayer
{
    int Damage { get; set; }
}
