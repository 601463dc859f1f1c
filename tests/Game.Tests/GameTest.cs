/*
 * Shared base for the game tests. A static constructor points the user folder at a per-process
 * temp directory and starts one scene tree. The helpers open scenes, step frames, and spawn or
 * find nodes under the current scene. Dispose resets input and the saved scoreboard so state never
 * carries into the next test.
 */
using System;
using System.IO;
using System.Linq;
using Godot;
using Scenes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One tree with its autoloads serves every test, built as the start builds it; user:// is a
/// folder of this run's own.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected static readonly string UserDir = Path.Combine(Path.GetTempPath(), $"game-tests-{Environment.ProcessId}");
	protected static readonly SceneTree Tree;
	protected const string Base = "res://base.tscn";
	protected static player Player => Globals.Player;

	static GameTest()
	{
		Directory.CreateDirectory(UserDir);
		Environment.SetEnvironmentVariable("GODOT_USER_DIR", UserDir);
		Tree = Project.Start();
	}

	/// <summary>Changes to the scene as the game does, at the end of a frame.</summary>
	protected static Node Open(string path, bool spawning = false)
	{
		Tree.ChangeSceneToFile(path);
		// A zero-length step lets the scene change, which lands at the end of a frame, take effect
		// before CurrentScene is read.
		Tree.Step(0);
		// Stopping the spawner timer keeps waves from adding enemies unless the test asks for
		// spawning.
		if (!spawning && path == Base) Tree.CurrentScene.GetNode<Timer>("EnemySpawner/Timer").Stop();
		return Tree.CurrentScene;
	}

	protected static void Frames(int count, double delta = 1.0 / 60)
	{
		for (int i = 0; i < count; i++) Tree.Step(delta);
	}

	protected static T Spawn<T>(string path, float x, float y) where T : CanvasItem
	{
		var node = GD.Load<PackedScene>(path).Instantiate<T>();
		node.GlobalPosition = new Vector2(x, y);
		Tree.CurrentScene.AddChild(node);
		return node;
	}

	protected static T[] All<T>() => Tree.CurrentScene.GetChildren().OfType<T>().ToArray();

	public void Dispose()
	{
		foreach (var action in new[] { "move_left", "move_right", "move_up", "move_down", "aim_left", "aim_right", "aim_up", "aim_down", "shoot" })
			Input.ActionRelease(action);
		Input.ConnectedJoypads.Clear();
		File.Delete(Path.Combine(UserDir, "scoreboard.save"));
	}
}

/// <summary>Floats equal within a tolerance.</summary>
public class Near(float tolerance = 1e-4f) : System.Collections.Generic.IEqualityComparer<float>
{
	public bool Equals(float a, float b) => System.Math.Abs(a - b) < tolerance;
	/// <summary>
	/// Every value hashes to 0 because values within tolerance must hash alike, and closeness is
	/// not transitive.
	/// </summary>
	public int GetHashCode(float value) => 0;
}

public class NearPair(float tolerance = 1e-3f) : System.Collections.Generic.IEqualityComparer<(float, float)>
{
	public bool Equals((float, float) a, (float, float) b) => new Near(tolerance).Equals(a.Item1, b.Item1) && new Near(tolerance).Equals(a.Item2, b.Item2);
	public int GetHashCode((float, float) value) => 0;
}
