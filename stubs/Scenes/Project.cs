// Stand-in for the project settings (project.godot): the autoloads under root, then the main scene.
using Godot;
using tallera;
using tallera.scenes.Upgrades;

namespace Scenes;

public static class Project
{
	public const string MainScene = "res://scenes/Gui/MainMenu.tscn";

	/// <summary>Builds the tree as Godot starts the game. Registry fills static tables, so once a process.</summary>
	public static SceneTree Start()
	{
		SceneFiles.Register();
		var tree = new SceneTree();
		tree.Root.AddChild(new Registry { Name = "Registry" });
		tree.Root.AddChild(new UpgradeTrigger { Name = "UpgradeTrigger" });
		var music = new MusicPlayer { Name = "MusicPlayer" };
		music.Set("intro", Music("intro", 40));
		music.Set("ingame", Music("ingame", 120));
		music.Set("endgame", Music("endgame", 60));
		tree.Root.AddChild(music);
		tree.ChangeSceneToFile(MainScene);
		tree.Step(0);
		return tree;
	}

	private static AudioStreamWav Music(string name, double length)
	{
		var stream = GD.Load<AudioStreamWav>($"res://assets/music/{name}.wav");
		stream.Length = length;
		return stream;
	}
}
