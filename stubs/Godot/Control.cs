// Stand-in for the Godot engine: the user interface nodes.
using System;

namespace Godot
{
	public partial class CanvasLayer : Node { }

	public partial class Control : CanvasItem
	{
		/// <summary>
		/// Any control takes focus here; Godot ignores GrabFocus on a control whose focus mode is
		/// none.
		/// </summary>
		public void GrabFocus() => GetTree().focus = this;
		public bool HasFocus() => GetTree()?.focus == this;
	}

	public partial class Container : Control { }
	public partial class MarginContainer : Container { }
	public partial class CenterContainer : Container { }
	public partial class BoxContainer : Container { }
	public partial class VBoxContainer : BoxContainer { }

	public partial class Label : Control
	{
		public string Text { get; set; } = "";
	}

	public partial class LineEdit : Control
	{
		public string Text { get; set; } = "";
	}

	public partial class TextureRect : Control
	{
		public Texture2D Texture { get; set; }
	}

	public partial class BaseButton : Control
	{
		public event Action Pressed;
	}

	public partial class Button : BaseButton
	{
		public string Text { get; set; } = "";
	}
}
