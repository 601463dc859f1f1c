// The start: plays the game headless on the stand-in engine. Builds the tree with the project
// settings, prints the screen, then reads commands from standard input (see README.md).
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using Godot;
using Scenes;

var tree = Project.Start();
Show(tree.CurrentScene, 0);
string line;
while (!tree.QuitRequested && (line = Console.ReadLine()) != null)
{
	var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 0) continue;
	try
	{
		switch (words[0])
		{
			case "press": Input.ActionPress(words[1]); break;
			case "release": Input.ActionRelease(words[1]); break;
			case "mouse": Input.WarpMouse(new Vector2(Number(words[1]), Number(words[2]))); break;
			case "click": tree.CurrentScene.GetNode<Button>(words[1]).EmitSignal("pressed"); tree.Step(1.0 / 60); break;
			case "type": tree.CurrentScene.GetNode<LineEdit>(words[1]).Text = words.Length > 2 ? words[2] : ""; break;
			case "wait": Wait(Number(words[1])); break;
			case "joypad": Input.ConnectedJoypads.Add(Input.ConnectedJoypads.Count); break;
			case "show": Show(tree.CurrentScene, 0); break;
			default: Console.WriteLine($"unknown command: {words[0]}"); break;
		}
	}
	catch (Exception e) when (e is IndexOutOfRangeException or FormatException or InvalidOperationException or InvalidCastException)
	{
		Console.WriteLine($"cannot {line}: {e.Message}");
	}
}

static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

// Runs the game in real time at 60 frames a second: its cooldowns use the wall clock.
void Wait(float seconds)
{
	var clock = Stopwatch.StartNew();
	for (int frame = 1; frame <= Math.Round(seconds * 60) && !tree.QuitRequested; frame++)
	{
		tree.Step(1.0 / 60);
		var ahead = TimeSpan.FromSeconds(frame / 60.0) - clock.Elapsed;
		if (ahead > TimeSpan.Zero) Thread.Sleep(ahead);
	}
}

// The screen: the current scene as a tree, with positions of 2D nodes and texts.
static void Show(Node node, int depth)
{
	var text = node switch
	{
		Node2D node2D => $" at {node2D.Position}",
		Label label => $" \"{label.Text.Replace("\n", " | ")}\"",
		LineEdit edit => $" \"{edit.Text}\"",
		TextureRect rect => $" {rect.Texture?.ResourcePath}",
		Button button => $" [{button.Text}]" + (button.HasFocus() ? " (focused)" : ""),
		_ => "",
	};
	if (node is CanvasItem { Visible: false }) text += " (hidden)";
	Console.WriteLine($"{new string(' ', depth * 2)}{node.Name} ({node.GetType().Name}){text}");
	foreach (var child in node.GetChildren()) Show(child, depth + 1);
}
