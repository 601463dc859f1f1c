// Stand-in for the Godot engine: timers, particles, animations, audio (no sound), navigation
// (straight lines) and tile maps.
using System;
using System.Collections.Generic;

namespace Godot
{
	public partial class Timer : Node
	{
		private double timeLeft;
		private bool running;

		public double WaitTime { get; set; } = 1;
		public bool OneShot { get; set; }
		public bool Autostart { get; set; }

		public event Action Timeout;

		public void Start(double timeSec = -1)
		{
			if (timeSec > 0) WaitTime = timeSec;
			timeLeft = WaitTime;
			running = true;
		}

		public void Stop() => running = false;

		public bool IsStopped() => !running;

		internal override void Entered()
		{
			// Autostart starts the timer here when it enters the tree; Godot's Timer starts it on
			// ready.
			if (Autostart && !running) Start();
		}

		internal override void Tick(double delta)
		{
			if (!running || (timeLeft -= delta) > 0) return;
			if (OneShot) running = false;
			else timeLeft += WaitTime;
			Timeout?.Invoke();
		}
	}

	public partial class GpuParticles2D : Node2D
	{
		private bool emitting;
		private double age;

		public bool OneShot { get; set; }
		public double Lifetime { get; set; } = 1;
		public Material ProcessMaterial { get; set; }
		public bool Emitting { get => emitting; set { emitting = value; age = 0; } }

		public event Action Finished;

		/// <summary>A one-shot burst ends after Lifetime: Emitting turns false and Finished fires.</summary>
		internal override void Tick(double delta)
		{
			if (!emitting || !OneShot || (age += delta) < Lifetime) return;
			emitting = false;
			Finished?.Invoke();
		}
	}

	public partial class AnimationMixer : Node
	{
		public event Action<StringName> AnimationFinished;

		internal void OnAnimationFinished(StringName name) => AnimationFinished?.Invoke(name);
	}

	public partial class AnimationPlayer : AnimationMixer
	{
		private readonly Dictionary<string, (double Length, bool Loop)> animations = new();
		private double position;

		public string CurrentAnimation { get; set; } = "";

		/// <summary>Stand-in's own: the scene gives each animation its length and whether it loops.</summary>
		public void AddAnimation(string name, double length, bool loop)
		{
			animations[name] = (length, loop);
		}

		/// <summary>
		/// Blend, speed and fromEnd are ignored here and playback always starts at zero; Godot's
		/// AnimationPlayer uses all three.
		/// </summary>
		public void Play(StringName name = null, double customBlend = -1, float customSpeed = 1, bool fromEnd = false)
		{
			CurrentAnimation = name;
			position = 0;
		}

		internal override void Tick(double delta)
		{
			if (!animations.TryGetValue(CurrentAnimation, out var animation) || animation.Loop) return;
			if ((position += delta) < animation.Length) return;
			var finished = CurrentAnimation;
			CurrentAnimation = "";
			OnAnimationFinished(finished);
		}
	}

	public partial class AudioStreamPlayer2D : Node2D
	{
		private double position;

		public AudioStream Stream { get; set; }
		public bool Playing { get; set; }

		public event Action Finished;

		public void Play(float fromPosition = 0)
		{
			position = fromPosition;
			Playing = Stream != null;
		}

		/// <summary>No sound: Finished fires after the stream's length.</summary>
		internal override void Tick(double delta)
		{
			if (!Playing || (position += delta) < Stream.GetLength()) return;
			Playing = false;
			Finished?.Invoke();
		}
	}

	/// <summary>Goes straight: the next path position is the target.</summary>
	public partial class NavigationAgent2D : Node
	{
		public Vector2 TargetPosition { get; set; }

		public Vector2 GetNextPathPosition() => TargetPosition;

		public float DistanceToTarget() => GetParent<Node2D>().GlobalPosition.DistanceTo(TargetPosition);
	}

	public partial class TileData : GodotObject { }

	public partial class TileMap : Node2D
	{
		private readonly List<Dictionary<Vector2I, TileData>> layers = new();

		/// <summary>
		/// Any source id other than -1 stores a blank TileData here, without the atlas coordinates
		/// and alternative tile that Godot's SetCell also takes.
		/// </summary>
		public void SetCell(int layer, Vector2I coords, int sourceId = -1)
		{
			while (layers.Count <= layer) layers.Add(new());
			if (sourceId == -1) layers[layer].Remove(coords);
			else layers[layer][coords] = new TileData();
		}

		/// <summary>Null where no cell is; layer -1 is the last layer.</summary>
		public TileData GetCellTileData(int layer, Vector2I coords, bool useProxies = false)
		{
			if (layer < 0) layer += layers.Count;
			return layer >= 0 && layer < layers.Count ? layers[layer].GetValueOrDefault(coords) : null;
		}
	}
}
