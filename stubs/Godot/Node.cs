// Stand-in for the Godot engine: objects, signals, the node tree and the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Godot
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class ExportAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Delegate)]
	public sealed class SignalAttribute : Attribute { }

	public partial class GodotObject
	{
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Calls every handler of the signal: a script's [Signal] or a built-in one by its
		/// snake_case name ("pressed").</summary>
		public Error EmitSignal(StringName signal, params Variant[] args)
		{
			var handlers = FindMember(signal, (type, name) => type.GetField(name, Members))?.GetValue(this) as Delegate;
			// An unknown signal returns Ok here, just as a signal without handlers does, where
			// Godot reports it as an error.
			if (handlers == null) return Error.Ok;
			var parameters = handlers.Method.GetParameters();
			handlers.DynamicInvoke(args.Select((arg, i) => arg.To(parameters[i].ParameterType)).ToArray());
			return Error.Ok;
		}

		/// <summary>Sets a property or field by name, private [Export] ones and snake_case names too.</summary>
		public void Set(StringName property, Variant value)
		{
			var member = FindMember(property, (type, name) => (MemberInfo)type.GetProperty(name, Members) ?? type.GetField(name, Members));
			if (member is PropertyInfo p) p.SetValue(this, value.To(p.PropertyType));
			else if (member is FieldInfo f) f.SetValue(this, value.To(f.FieldType));
		}

		/// <summary>Calls the method (by its name or its snake_case name) at the end of the frame.</summary>
		public Variant CallDeferred(StringName method, params Variant[] args)
		{
			var info = FindMember(method, (type, name) => type.GetMethods(Members).FirstOrDefault(m => m.Name == name));
			// An unknown method fails here at once with a null reference, where Godot only reports
			// an error.
			var parameters = info.GetParameters();
			var values = parameters.Select((p, i) => i < args.Length ? args[i].To(p.ParameterType) : p.DefaultValue).ToArray();
			SceneTree.Deferred.Enqueue(() => info.Invoke(this, values));
			return default;
		}

		private T FindMember<T>(string name, Func<Type, string, T> find) where T : class
		{
			string pascal = string.Concat(name.Split('_').Select(part => part.Length == 0 ? "" : char.ToUpperInvariant(part[0]) + part[1..]));
			for (var type = GetType(); type != null; type = type.BaseType)
			{
				var member = find(type, name) ?? find(type, pascal);
				if (member != null) return member;
			}
			return null;
		}
	}

	public partial class RefCounted : GodotObject { }

	public partial class Node : GodotObject
	{
		private static int unnamed;
		private StringName name;
		private Node parent;
		private readonly List<Node> children = new();
		private readonly HashSet<string> groups = new();
		private bool ready;
		internal SceneTree tree;

		public StringName Name { get => name ??= $"@{GetType().Name}@{++unnamed}"; set => name = value; }
		public string SceneFilePath { get; set; } = "";
		public bool UniqueNameInOwner { get; set; }

		public event Action<Node> ChildEnteredTree;

		public virtual void _Ready() { }
		public virtual void _Process(double delta) { }

		/// <summary>The built-in node's own work when it enters the tree.</summary>
		internal virtual void Entered() { }

		/// <summary>The built-in node's own work each frame, before _Process.</summary>
		internal virtual void Tick(double delta) { }

		public SceneTree GetTree() => tree;
		public bool IsInsideTree() => tree != null;
		public Node GetParent() => parent;
		public T GetParent<T>() where T : class => (T)(object)parent;
		public Collections.Array<Node> GetChildren(bool includeInternal = false) => new(children);
		public void AddToGroup(StringName group, bool persistent = false) => groups.Add(group);
		public bool IsInGroup(StringName group) => groups.Contains(group);

		public void AddChild(Node node)
		{
			// A node that already has a parent is attached a second time here; Godot refuses it
			// with an error.
			node.parent = this;
			children.Add(node);
			if (tree == null) return;
			Enter(node);
			ReadyAll(node);
		}

		public void RemoveChild(Node node)
		{
			children.Remove(node);
			node.parent = null;
			foreach (var n in node.Subtree()) n.tree = null;
		}

		public void QueueFree()
		{
			// Outside a tree nothing is freed here, and at frame end the node is only detached
			// from its parent; Godot deletes the object in both cases.
			if (tree != null) tree.freeQueue.Add(this);
		}

		/// <summary>
		/// A missing node throws here; Godot's GetNode prints an error and returns null.
		/// </summary>
		public Node GetNode(NodePath path) => Find(path) ?? throw new InvalidOperationException($"Node not found: \"{path}\" (relative to \"{Name}\").");
		public T GetNode<T>(NodePath path) where T : class => (T)(object)GetNode(path);

		private Node Find(string path)
		{
			var node = this;
			var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries).AsEnumerable();
			if (path.StartsWith('/'))
			{
				if (tree == null || parts.FirstOrDefault() != "root") return null;
				node = tree.Root;
				parts = parts.Skip(1);
			}
			foreach (var part in parts)
			{
				if (node == null) return null;
				if (part == "..") node = node.parent;
				else if (part.StartsWith('%')) node = node.SceneRoot().Subtree().FirstOrDefault(n => n.UniqueNameInOwner && n.Name == part[1..]);
				else if (part != ".") node = node.children.FirstOrDefault(n => n.Name == part);
			}
			return node;
		}

		/// <summary>The root of the scene this node was built in: its nearest instanced ancestor, else
		/// the top of its tree.</summary>
		private Node SceneRoot()
		{
			for (var n = parent; n != null; n = n.parent)
				if (n.SceneFilePath != "" || n.parent == null) return n;
			return this;
		}

		/// <summary>This node and all below it, in tree order.</summary>
		internal IEnumerable<Node> Subtree()
		{
			yield return this;
			foreach (var child in children.ToArray())
				foreach (var n in child.Subtree())
					yield return n;
		}

		private void Enter(Node node)
		{
			node.tree = tree;
			ChildEnteredTree?.Invoke(node);
			node.Entered();
			foreach (var child in node.children.ToArray()) node.Enter(child);
		}

		private static void ReadyAll(Node node)
		{
			foreach (var child in node.children.ToArray()) ReadyAll(child);
			if (node.ready || node.tree == null) return;
			node.ready = true;
			node._Ready();
		}
	}

	public partial class Viewport : Node { }

	public partial class Window : Viewport { }

	public partial class SceneTree : GodotObject
	{
		internal static readonly Queue<Action> Deferred = new();
		internal readonly List<Node> freeQueue = new();
		private readonly FrameContext context = new();
		private string nextScene;
		internal double delta;
		internal Control focus;

		public Window Root { get; } = new() { Name = "root" };
		public Node CurrentScene { get; set; }
		/// <summary>Stand-in's own: set once the game has called Quit.</summary>
		public bool QuitRequested { get; private set; }

		public SceneTree()
		{
			Root.tree = this;
		}

		public Error ChangeSceneToFile(string path)
		{
			nextScene = path;
			return Error.Ok;
		}

		public void Quit(int exitCode = 0) => QuitRequested = true;

		public Collections.Array<Node> GetNodesInGroup(StringName group) => new(Root.Subtree().Where(n => n.IsInGroup(group)));

		/// <summary>Stand-in's own: the host advances one frame by delta seconds.</summary>
		public void Step(double delta)
		{
			this.delta = delta;
			var previous = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(context);
			try
			{
				var nodes = Root.Subtree().ToList();
				foreach (var node in nodes.Where(n => n.tree == this)) node.Tick(delta);
				foreach (var node in nodes.Where(n => n.tree == this)) node._Process(delta);
				// Overlaps are checked once per step, after _Process, rather than in Godot's
				// separate physics step.
				Physics.Update(Root.Subtree().OfType<CollisionObject2D>().ToList());
				while (context.Queue.TryDequeue(out var work)) work.Callback(work.State);
				EndFrame();
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		/// <summary>Runs deferred calls and frees, then changes the scene if the game asked to.</summary>
		internal void EndFrame()
		{
			while (Deferred.TryDequeue(out var call)) call();
			foreach (var node in freeQueue.ToArray()) node.GetParent()?.RemoveChild(node);
			freeQueue.Clear();
			if (nextScene == null) return;
			var path = nextScene;
			nextScene = null;
			if (CurrentScene != null) Root.RemoveChild(CurrentScene);
			CurrentScene = GD.Load<PackedScene>(path).Instantiate();
			Root.AddChild(CurrentScene);
		}

		private sealed class FrameContext : SynchronizationContext
		{
			public readonly ConcurrentQueue<(SendOrPostCallback Callback, object State)> Queue = new();
			public override void Post(SendOrPostCallback d, object state) => Queue.Enqueue((d, state));
		}
	}
}
