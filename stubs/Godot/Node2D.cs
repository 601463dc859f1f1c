// Stand-in for the Godot engine: 2D nodes, translation-only transforms, circle-only physics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
	public partial class CanvasItem : Node
	{
		public bool Visible { get; set; } = true;
		public Color Modulate { get; set; } = new(1, 1, 1);
		public Color SelfModulate { get; set; } = new(1, 1, 1);
		public Vector2 Position { get; set; }
		public float Rotation { get; set; }
		public Vector2 Scale { get; set; } = new(1, 1);

		/// <summary>The parent's GlobalPosition plus Position: transforms are translation only.</summary>
		public Vector2 GlobalPosition
		{
			get => (GetParent() as CanvasItem)?.GlobalPosition + Position ?? Position;
			set => Position = value - ((GetParent() as CanvasItem)?.GlobalPosition ?? Vector2.Zero);
		}

		/// <summary>
		/// Only the X scale counts here and rotation is ignored; Godot applies the full transform.
		/// </summary>
		internal float GlobalScale => Math.Abs(Scale.X) * ((GetParent() as CanvasItem)?.GlobalScale ?? 1);

		public Vector2 GetGlobalMousePosition() => Input.mouse;
	}

	public partial class Node2D : CanvasItem
	{
		public Vector2 ToLocal(Vector2 globalPoint) => globalPoint - GlobalPosition;
	}

	public partial class Sprite2D : Node2D
	{
		public Texture2D Texture { get; set; }
		public bool FlipH { get; set; }
	}

	public partial class Light2D : Node2D
	{
		public bool Enabled { get; set; } = true;
	}

	public partial class PointLight2D : Light2D { }

	public partial class Shape2D : Resource { }

	public partial class CircleShape2D : Shape2D
	{
		public float Radius { get; set; } = 10;
	}

	public partial class CollisionShape2D : Node2D
	{
		public Shape2D Shape { get; set; }
	}

	public partial class CollisionObject2D : Node2D
	{
		public uint CollisionLayer { get; set; } = 1;
		public uint CollisionMask { get; set; } = 1;

		/// <summary>The circle of its first CollisionShape2D child, radius times the global scale.</summary>
		internal (Vector2 Center, float Radius)? Circle()
		{
			var shape = GetChildren().OfType<CollisionShape2D>().FirstOrDefault(s => s.Shape is CircleShape2D);
			return shape == null ? null : (shape.GlobalPosition, ((CircleShape2D)shape.Shape).Radius * shape.GlobalScale);
		}
	}

	public partial class Area2D : CollisionObject2D
	{
		internal readonly List<CollisionObject2D> overlaps = new();

		public event Action<Node2D> BodyEntered;
		public event Action<Node2D> BodyExited;
		public event Action<Area2D> AreaEntered;
		public event Action<Area2D> AreaExited;
		public event Action<Rid, Area2D, long, long> AreaShapeEntered;

		internal void Begin(CollisionObject2D other)
		{
			overlaps.Add(other);
			if (other is Area2D area)
			{
				AreaEntered?.Invoke(area);
				// The area's Rid is empty and both shape indices are 0 here; Godot passes the real
				// RID and shape indices.
				AreaShapeEntered?.Invoke(new Rid(), area, 0, 0);
			}
			else BodyEntered?.Invoke(other);
		}

		internal void End(CollisionObject2D other)
		{
			overlaps.Remove(other);
			if (other is Area2D area) AreaExited?.Invoke(area);
			else BodyExited?.Invoke(other);
		}
	}

	public partial class PhysicsBody2D : CollisionObject2D { }

	public partial class StaticBody2D : PhysicsBody2D { }

	public partial class CharacterBody2D : PhysicsBody2D
	{
		public Vector2 Velocity { get; set; }

		/// <summary>Moves by Velocity for this frame; nothing stops it.</summary>
		public bool MoveAndSlide()
		{
			GlobalPosition += Velocity * (float)GetTree().delta;
			return false;
		}
	}

	public partial class RayCast2D : Node2D
	{
		private bool colliding;

		public Vector2 TargetPosition { get; set; } = new(0, 50);

		/// <summary>
		/// IsColliding changes only when ForceRaycastUpdate runs; Godot's RayCast2D also updates
		/// itself every physics frame while enabled.
		/// </summary>
		public bool IsColliding() => colliding;

		/// <summary>Collides when the segment to TargetPosition crosses a StaticBody2D's circle.</summary>
		public void ForceRaycastUpdate()
		{
			Vector2 from = GlobalPosition, to = from + TargetPosition;
			// The collision mask is ignored and only StaticBody2D circles are hit here, where
			// Godot checks every body in the mask.
			colliding = GetTree().Root.Subtree().OfType<StaticBody2D>().Any(body =>
				body.Circle() is { } circle && Physics.SegmentDistance(circle.Center, from, to) <= circle.Radius);
		}
	}

	internal static class Physics
	{
		/// <summary>Each area checks every other collision object, with the shapes as the frame's
		/// physics step found them; overlaps begin and end with signals. Nothing leaves the tree
		/// before the frame ends, so every object stays in it throughout.</summary>
		internal static void Update(List<CollisionObject2D> objects)
		{
			var circles = objects.ToDictionary(o => o, o => o.Circle());
			foreach (var area in objects.OfType<Area2D>())
			{
				foreach (var gone in area.overlaps.Where(o => !o.IsInsideTree()).ToList()) area.End(gone);
				foreach (var other in objects)
				{
					if (other == area) continue;
					bool overlapping = (area.CollisionMask & other.CollisionLayer) != 0 && Overlap(circles[area], circles[other]);
					if (overlapping && !area.overlaps.Contains(other)) area.Begin(other);
					else if (!overlapping && area.overlaps.Contains(other)) area.End(other);
				}
			}
		}

		private static bool Overlap((Vector2 Center, float Radius)? first, (Vector2 Center, float Radius)? second) =>
			first is { } a && second is { } b && a.Center.DistanceTo(b.Center) < a.Radius + b.Radius;

		internal static float SegmentDistance(Vector2 point, Vector2 a, Vector2 b)
		{
			Vector2 ab = b - a, ap = point - a;
			float lengthSquared = ab.X * ab.X + ab.Y * ab.Y;
			float t = lengthSquared == 0 ? 0 : Math.Clamp((ap.X * ab.X + ap.Y * ab.Y) / lengthSquared, 0, 1);
			return point.DistanceTo(a + ab * t);
		}
	}
}
