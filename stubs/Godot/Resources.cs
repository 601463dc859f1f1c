// Stand-in for the Godot engine: resources and their loader, printing, user:// files and input.
using System;
using System.Collections.Generic;
using System.IO;

namespace Godot
{
	public partial class Resource : RefCounted
	{
		public string ResourcePath { get; set; } = "";
	}

	public partial class Texture2D : Resource { }
	public partial class Material : Resource { }

	public partial class ParticleProcessMaterial : Material
	{
		public Vector3 Direction { get; set; }
		public Color Color { get; set; }
	}

	public partial class AudioStream : Resource
	{
		/// <summary>Stand-in's own: the length in seconds (a blank placeholder has none).</summary>
		public double Length { get; set; }

		public double GetLength() => Length;
	}

	public partial class AudioStreamWav : AudioStream { }

	public partial class PackedScene : Resource
	{
		private static readonly Dictionary<string, Func<Node>> scenes = new();

		/// <summary>Stand-in's own: the scene at this path is built by this function.</summary>
		public static void Register(string path, Func<Node> build) => scenes[path] = build;

		internal static bool IsRegistered(string path) => scenes.ContainsKey(path);

		public Node Instantiate()
		{
			var node = scenes[ResourcePath]();
			node.SceneFilePath = ResourcePath;
			return node;
		}

		public T Instantiate<T>() where T : class => (T)(object)Instantiate();
	}

	public static class GD
	{
		private static readonly Dictionary<string, Resource> loaded = new();

		/// <summary>A registered scene, else a blank placeholder of the asked type; the same path
		/// gives the same object.</summary>
		public static T Load<T>(string path) where T : class
		{
			if (!loaded.TryGetValue(path, out var resource))
			{
				var type = PackedScene.IsRegistered(path) ? typeof(PackedScene) : typeof(T);
				resource = (Resource)Activator.CreateInstance(type);
				resource.ResourcePath = path;
				loaded[path] = resource;
			}
			return (T)(object)resource;
		}

		public static Resource Load(string path) => Load<Resource>(path);

		public static void Print(string what) => Console.WriteLine(what);
		public static void Print(params object[] what) => Console.WriteLine(string.Concat(what));
	}

	public partial class FileAccess : RefCounted, IDisposable
	{
		public enum ModeFlags { Read = 1, Write = 2 }

		private readonly string path;

		private FileAccess(string path) { this.path = path; }

		/// <summary>Stand-in's own: user:// is this folder, GODOT_USER_DIR where that is set.</summary>
		public static string UserDir => Environment.GetEnvironmentVariable("GODOT_USER_DIR") ??
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "godot", "app_userdata", "Game");

		private static string Globalize(string path) => path.StartsWith("user://") ? Path.Combine(UserDir, path["user://".Length..]) : path;

		public static bool FileExists(string path) => File.Exists(Globalize(path));

		/// <summary>Null when a file to read is missing; write mode truncates.</summary>
		public static FileAccess Open(string path, ModeFlags flags)
		{
			path = Globalize(path);
			if (flags == ModeFlags.Read) return File.Exists(path) ? new FileAccess(path) : null;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, "");
			return new FileAccess(path);
		}

		public bool StoreLine(string line)
		{
			File.AppendAllText(path, line + "\n");
			return true;
		}

		public string GetAsText(bool skipCr = false) => File.ReadAllText(path);

		public void Dispose() { }
	}

	public static class Input
	{
		private static readonly Dictionary<string, float> actions = new();
		internal static Vector2 mouse;

		/// <summary>Stand-in's own: the gamepads the host has connected.</summary>
		public static readonly List<int> ConnectedJoypads = new();

		public static void ActionPress(StringName action, float strength = 1) => actions[action] = strength;
		public static void ActionRelease(StringName action) => actions.Remove(action);
		public static bool IsActionPressed(StringName action, bool exactMatch = false) => actions.ContainsKey(action);
		public static float GetActionStrength(StringName action, bool exactMatch = false) => actions.GetValueOrDefault(action);

		public static Vector2 GetVector(StringName negativeX, StringName positiveX, StringName negativeY, StringName positiveY, float deadzone = -1)
		{
			var vector = new Vector2(GetActionStrength(positiveX) - GetActionStrength(negativeX), GetActionStrength(positiveY) - GetActionStrength(negativeY));
			return vector.Length() > 1 ? vector.Normalized() : vector;
		}

		/// <summary>In world coordinates: there is no camera.</summary>
		public static void WarpMouse(Vector2 position) => mouse = position;

		public static Collections.Array<int> GetConnectedJoypads() => new(ConnectedJoypads);
	}
}
