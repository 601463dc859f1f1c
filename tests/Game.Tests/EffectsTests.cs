/*
 * Tests of what the player sees and hears rather than plays: the HUD, the music each screen picks,
 * enemy voices, hurt text, floating items and the decay of stray shots. Most open the base scene
 * and step either single frames or whole seconds with Tree.Step, while the hurt text's lifetime is
 * met by sleeping the thread.
 */
using System.Linq;
using System.Threading;
using Godot;
using Scenes;
using tallera;
using Xunit;

public class EffectsTests : GameTest
{
	private static MusicPlayer Music => Tree.Root.GetNode<MusicPlayer>("MusicPlayer");

	private static string Track => Music.Stream?.ResourcePath;

	[Fact]
	public void HudShowsTheGameAndTitlesForAWhile()
	{
		Open(Base);
		Globals.Score = 12;
		Globals.Wave = 4;
		Player.Health = 55;
		Frames(1);
		Assert.Equal("Health: 55/100  Score: 12  Wave: 4", Tree.CurrentScene.GetNode<Label>("Hud/Stats").Text);
		Assert.Same(Registry.GunIcons["Gun"], Tree.CurrentScene.GetNode<TextureRect>("Hud/GunIcon").Texture);
		var hud = Tree.CurrentScene.GetNode<HUD>("Hud");
		hud.PlayTitle("Hello");
		// TitleTimer in the base scene waits 3 s, so the title is still shown at 2.9 s and gone by
		// 3.1 s.
		Tree.Step(2.9);
		Assert.True(hud.GetNode<Label>("Title").Visible);
		Tree.Step(0.2);
		Assert.False(hud.GetNode<Label>("Title").Visible);
	}

	[Fact]
	public void MusicFollowsTheScreens()
	{
		Open(Project.MainScene);
		Assert.Equal("res://assets/music/intro.wav", Track);
		Open(Base);
		Assert.Equal("res://assets/music/ingame.wav", Track);
		// Project gives the tracks lengths of 40, 120 and 60 s, so 121 s outlasts ingame and
		// endgame follows. After another 61 s, endgame is still the track and is playing again.
		Tree.Step(121);
		Assert.Equal("res://assets/music/endgame.wav", Track);
		Tree.Step(61);
		Assert.Equal(("res://assets/music/endgame.wav", true), (Track, Music.Playing));
		// Leaving for Gameover switches back to intro, which also keeps playing past its 40 s.
		Open("res://scenes/Gui/Gameover.tscn");
		Assert.Equal("res://assets/music/intro.wav", Track);
		Tree.Step(41);
		Assert.Equal(("res://assets/music/intro.wav", true), (Track, Music.Playing));
	}

	[Fact]
	public void EnemiesSoundAgainAndAgain()
	{
		Open(Base);
		var voices = Spawn<Node2D>("res://scenes/enemies/Pepper.tscn", 0, -300).GetNode("EnemyAudioPlayer").GetChildren().OfType<AudioStreamPlayer2D>().ToArray();
		for (int round = 0; round < 2; round++)
		{
			int frames = 0;
			while (!voices.Any(v => v.Playing) && frames++ < 6 * 60) Frames(1);
			Assert.InRange(frames, 0, 6 * 60);
			while (voices.Any(v => v.Playing)) Frames(1);
		}
	}

	[Fact]
	public void HurtTextDriftsFadesAndGoes()
	{
		Open(Base);
		var text = Spawn<HurtText>(SceneFiles.HurtText, 0, 0);
		Frames(10);
		// After ten frames the text has drifted 1 px right and 1 px up and faded to alpha 0.9; a
		// one-second sleep is enough for it to be freed.
		Assert.Equal((1, -1), (text.GlobalPosition.X, text.GlobalPosition.Y), new NearPair());
		Assert.Equal(0.9f, text.Modulate.A, 3);
		Thread.Sleep(1000);
		Frames(1);
		Assert.False(text.IsInsideTree());
	}

	[Fact]
	public void FloatingItemsBobAgainstTheirShadow()
	{
		Open(Base);
		var item = Tree.CurrentScene.GetNode<Sprite2D>("ShotgunPickup/FloatingItem");
		var shadow = item.GetNode<Sprite2D>("Shadow");
		float lowest = 0, highest = 0;
		for (int frame = 0; frame < 600; frame++)
		{
			Frames(1);
			lowest = System.Math.Min(lowest, item.Position.Y);
			highest = System.Math.Max(highest, item.Position.Y);
			Assert.Equal(-item.Position.Y, shadow.Position.Y, 3);
		}
		// Over 600 frames the item bobs between -2 and 2 px in Y while its shadow mirrors it.
		Assert.Equal((-2, 2), (lowest, highest), new NearPair(0.05f));
	}

	[Fact]
	public void DecayFreesAShotThatFliesOff()
	{
		Open(Base);
		var shot = Spawn<EnemyBullet>(SceneFiles.EnemyBullet, 300, 300);
		// The shot at (300, 300) meets nothing, so only its 3 s Decay timer frees it, between 2.9
		// s and 3.1 s.
		Tree.Step(2.9);
		Assert.True(shot.IsInsideTree());
		Tree.Step(0.2);
		Assert.False(shot.IsInsideTree());
	}
}
