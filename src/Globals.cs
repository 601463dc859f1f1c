/*
 * Static state shared across scripts: player, health scaling, score and wave.
 */
using Godot;
public class Globals
{
	public static player Player;
	public static float EnemyHealthMultiplier = 1;
	public static int Score = 0;
	public static int Wave = 0;
}
