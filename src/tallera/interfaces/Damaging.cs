/*
 * Lets implementers expose a settable integer Damage amount.
 */
using Godot;

namespace tallera.interfaces;

public interface Damaging
{
    int Damage { get; set; }
}
