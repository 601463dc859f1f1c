/*
 * Two fault cases are checked against the base scene. Several shotgun bullets hitting one enemy in
 * the same frame must count as a single kill. Spawner waves must place enemies only where the
 * navigation overlay still has cells.
 */
using System.Linq;
using Godot;
using Scenes;
using tallera.scenes.enemies;
using Xunit;

public class FaultTests : GameTest
{
	[Fact]
	public void AVolleyDestroysAnEnemyOnce()
	{
		Open(Base);
		Spawn<Node2D>("res://scenes/enemies/Pepper.tscn", 0, -100);
		// All five bullets overlap the enemy at (0, -100), so each can hit it within the one
		// stepped frame.
		for (int i = 0; i < 5; i++) Spawn<ShotgunBullet>(SceneFiles.ShotgunBullet, 0, -100);
		Frames(1);
		Assert.Equal(1, Globals.Score);
		Assert.Single(All<DeathParticles>());
	}

	[Fact]
	public void SpawnsLandOnlyOnCellsOfTheMap()
	{
		Open(Base);
		var map = Tree.CurrentScene.GetNode<TileMap>("World/NavOverlay");
		// Erasing the layer-0 cells with negative x leaves only the right half of the map.
		for (int x = -SceneFiles.Cells; x < 0; x++)
			for (int y = -SceneFiles.Cells; y < SceneFiles.Cells; y++)
				map.SetCell(0, new Vector2I(x, y));
		var spawner = Tree.CurrentScene.GetNode<EnemySpawner>("EnemySpawner");
		spawner.MaxEnemiesFix = 1000;
		Player.GlobalPosition = new Vector2(108, 0);
		for (int wave = 0; wave < 12; wave++) spawner.Timeout();
		var spawned = Tree.GetNodesInGroup("enemies").Cast<Node2D>().Where(e => e is not ElitebleCharacterBody2D { IsElite: true }).ToList();
		Assert.True(spawned.Count > 40);
		Assert.All(spawned, e => Assert.True(e.GlobalPosition.X >= 0, $"spawned at {e.GlobalPosition}"));
	}
}
