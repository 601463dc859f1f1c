/*
 * Spawns enemies in waves around the player. Each Timeout call first advances the wave through
 * updateWave, which grows the weighted enemy pool and the per-wave count and spawns elites on
 * every fifth wave. Then, only while fewer than MaxEnemiesFix nodes are in the "enemies" group, it
 * places enemies at random offsets that pass a path-distance and tile check. Enemy scenes are
 * looked up in Registry.Enemies by name.
 */
using Godot;
using System;
using System.Collections.Generic;
using tallera.scenes.enemies;
using tallera;


public partial class EnemySpawner : Node2D
{
	/// <summary>
	/// Repeated names act as weights: after wave 2 the list holds three "Pepper" and one "Lettuce",
	/// so Pepper is picked 3 times in 4.
	/// </summary>
	private List<string> EnemyWeights = new List<string>(){"Pepper"};
	private List<string> Elites = new List<string>(){"Pepper","Orange","Eggplant","Pomegrenate"};

	private int spawncycles  = 0;
	private int EnemiesSpawned = 2;
	public int MaxEnemiesFix = 20;

	private NavigationAgent2D nav;
	private Node2D Navpos;
	private TileMap tilemap;

	public override void _Ready()
	{
		Navpos = GetNode<Node2D>("NavPos");
		nav = GetNode<NavigationAgent2D>("NavPos/NavigationAgent2D");
		nav.TargetPosition = Globals.Player.GlobalPosition;
		tilemap = GetNode<TileMap>("/root/base/World/NavOverlay");
	}

	public void Timeout(){
		updateWave();
		var enemies = GetTree().GetNodesInGroup("enemies");
		GD.Print(MaxEnemiesFix);
		if(enemies.Count < MaxEnemiesFix){
			int failedspawns = 0;
			// Spawns EnemiesSpawned+1 enemies; on the first wave the count is still 2, so three
			// enemies appear.
			for (int i = 0; i < EnemiesSpawned+1; i++)
			{
				// Caps retries, e.g. with EnemiesSpawned at 2 the loop gives up on the 21st
				// failure.
				if(failedspawns>EnemiesSpawned*10){
					GD.Print("Failed to spawn enemies... aborting");
					break;
				}
				var ep = Registry.Enemies[EnemyWeights[new Random().Next(EnemyWeights.Count)]];
				var epos = new Vector2(
					new Random().Next(100,200),
					new Random().Next(100,200)
				);
				// Each axis is offset by 100 to 199 pixels with a random sign, so spawns land in a
				// square ring around the player.
				if(new Random().Next(0,2)==0){
					epos.X = epos.X*-1;
				}
				if(new Random().Next(0,2)==0){
					epos.Y = epos.Y*-1;
				}
				var globalpos = GetNode<player>("%Player").GlobalPosition+epos;
				Navpos.GlobalPosition = globalpos;
				nav.TargetPosition = Globals.Player.GlobalPosition;
				// Cell size of 16 pixels is assumed; the floor maps negative coordinates to their
				// cell, as the cells lie.
				var cellenemy = new Vector2I((int)Math.Floor(globalpos.X/16),(int)Math.Floor(globalpos.Y/16));
				var celldata = tilemap.GetCellTileData(-1,cellenemy);
				// Rejects spots more than 300 along the path from the player or with no tile in
				// the overlay; i-- retries the same slot.
				if(nav.DistanceToTarget() > 300 || celldata == null){
					failedspawns++;
					i--;
					continue;
				}
				var enemy  = ep.Instantiate<CharacterBody2D>();
				enemy.GlobalPosition = globalpos;
				GetTree().CurrentScene.AddChild(enemy);
			}
		}
	}
	private bool canBeElite(string enemy){
		return Elites.Contains(enemy);
	}
	private bool isEliteWave(){
		// Elite waves are 5, 10, 15 and so on; from wave 15 on, two elites spawn.
		return (spawncycles % 5 == 0);
	}
	public void updateWave(){
		Globals.Wave++;
		spawncycles += 1;
		GD.Print("Reached Wave "+spawncycles.ToString());
		if(isEliteWave()){
			SpawnElite();
			if(spawncycles>10) SpawnElite();
		}
		switch(spawncycles){
			case 1:
				EnemyWeights.Add("Pepper"); 
				// Wave 1 sets the Timer node to 14 seconds and restarts it.
				GetNode<Godot.Timer>("Timer").WaitTime = 14;//slow spawn
				GetNode<Godot.Timer>("Timer").Start();
				break;
			case 2:
				EnemyWeights.Add("Pepper");
				EnemyWeights.Add("Lettuce");
				EnemiesSpawned += 1;
				EnemiesSpawned += 1;
				break;
			case 3: case 4:
				EnemyWeights.Add("Orange");
				EnemyWeights.Add("Lettuce");
				EnemiesSpawned += 1;
				break;
			case 5:
				EnemyWeights.Add("Orange");
				break;
			case 6:
				EnemyWeights.Add("Eggplant");
				break;
			case 7:
				EnemyWeights.Add("Eggplant");
				EnemyWeights.Add("Eggplant");
				EnemyWeights.Add("Pomegrenate");
				EnemyWeights.Add("Lettuce");
				EnemyWeights.Add("Lettuce");
				EnemiesSpawned += 1;
				break;
			case 8: case 9:
				EnemyWeights.Add("Pomegrenate");
				break;
			case 10:
				EnemiesSpawned += 1;
				break;
			case 11: case 12: case 13:
				EnemyWeights.Add("Avocado");
				EnemiesSpawned += 1;
				break;
			case 14: case 15: case 16:
				EnemyWeights.Add("Orange");
				EnemyWeights.Add("Orange");
				EnemiesSpawned += 1;
				break;
			case 17:
				EnemyWeights.Add("Pomegrenate"); EnemyWeights.Add("Pomegrenate");
				EnemiesSpawned += 1;
				break;
			case 18: case 19: case 20:
				EnemyWeights.Add("Pepper");
				break;
			default:
				// After wave 20 the count grows by one per wave up to 20, then each wave adds 0.2
				// to the enemy health multiplier.
				if(EnemiesSpawned<20)
					EnemiesSpawned += 1;
				else
					Globals.EnemyHealthMultiplier+=0.2f;
				break;
		}
	}
	private void SpawnElite(){
		GetTree().CurrentScene.GetNode<HUD>("Hud").PlayTitle("Elite has spawned!");
		string enemy = ""; 
		// Redraws until the name is in Elites; "Pepper" is always in the pool, so a match can
		// always be drawn.
		do
		{
			enemy = EnemyWeights[new Random().Next(EnemyWeights.Count)];
		} while (!canBeElite(enemy));
		GD.Print("Spawning Elite "+enemy+"...");
		var ep = Registry.Enemies[enemy];
		var enemyel = ep.Instantiate<ElitebleCharacterBody2D>();
		enemyel.MakeElite();
		enemyel.GlobalPosition = GetNode<Node2D>("%EliteSpawn").GlobalPosition;
		var pos = new Vector2(
			new Random().Next(-20,20),
			new Random().Next(-20,20)
		);
		enemyel.GlobalPosition+=pos;
		GetTree().CurrentScene.AddChild(enemyel);
	}
}
