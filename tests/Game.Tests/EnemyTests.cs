/*
 * Tests of enemy waves, elites, upgrades and each vegetable's behaviour on the base scene. Enemy
 * loads an enemy scene, can make it elite, and places it before adding it to the current scene.
 * Kill ends an enemy with an overpowered player bullet placed on its spot. Tests then step frames
 * or seconds and read velocities, shots, health and titles, sleeping the thread where a shot's
 * cooldown must pass. Positions lean on the base scene's layout: the player at the origin, rocks
 * at fixed points and EliteSpawn at (0, -150).
 */
using System.Linq;
using System.Threading;
using Godot;
using Timer = Godot.Timer;
using Scenes;
using tallera.scenes.Upgrades;
using tallera.scenes.enemies;
using Xunit;

public class EnemyTests : GameTest
{
	private static string Scene(string enemy) => $"res://scenes/enemies/{enemy}.tscn";

	private static T Enemy<T>(string type, float x, float y, bool elite = false) where T : Node2D
	{
		var enemy = GD.Load<PackedScene>(Scene(type)).Instantiate<T>();
		// MakeElite runs before the enemy enters the tree. The cast goes through object because T
		// is only known to be a Node2D, and it throws for a scene whose root is not an
		// ElitebleCharacterBody2D.
		if (elite) ((ElitebleCharacterBody2D)(object)enemy).MakeElite();
		enemy.GlobalPosition = new Vector2(x, y);
		Tree.CurrentScene.AddChild(enemy);
		return enemy;
	}

	/// <summary>A player's bullet strong enough to kill, where the enemy stands.</summary>
	private static void Kill(Node2D enemy)
	{
		// Damage 1000 is far above any health these scenes give, even doubled by the health
		// multiplier, so one frame of overlap kills.
		var shot = Spawn<bullet>(SceneFiles.Bullet, enemy.GlobalPosition.X, enemy.GlobalPosition.Y);
		shot.Direc = new Vector2(1, 0);
		shot.Damage = 1000;
		Frames(1);
	}

	private static Label Title => Tree.CurrentScene.GetNode<Label>("Hud/Title");

	[Fact]
	public void EachTimeoutIsAWaveOfEnemiesAroundThePlayer()
	{
		Open(Base, spawning: true);
		Tree.Step(3);
		Assert.Equal(1, Globals.Wave);
		Assert.Equal(14, Tree.CurrentScene.GetNode<Timer>("EnemySpawner/Timer").WaitTime);
		var wave = Tree.GetNodesInGroup("enemies").Cast<Node2D>().ToList();
		Assert.Equal(3, wave.Count);
		// Every enemy of the wave is 100 to 199 px from the player on both axes.
		Assert.All(wave, e => Assert.All(new[] { e.GlobalPosition.X, e.GlobalPosition.Y }, d => Assert.InRange(System.Math.Abs(d), 100, 199)));
		var spawner = Tree.CurrentScene.GetNode<EnemySpawner>("EnemySpawner");
		// With 3 enemies already present, a MaxEnemiesFix of 3 spawns none, while 20 lets one wave
		// add 6.
		spawner.MaxEnemiesFix = 3;
		spawner.Timeout();
		Assert.Equal(3, Tree.GetNodesInGroup("enemies").Count);
		spawner.MaxEnemiesFix = 20;
		spawner.Timeout();
		Assert.Equal(3 + 6, Tree.GetNodesInGroup("enemies").Count);
	}

	[Fact]
	public void PastWaveTwentyEnemiesGetTougher()
	{
		Open(Base);
		var spawner = Tree.CurrentScene.GetNode<EnemySpawner>("EnemySpawner");
		// Thirty waves bring the health multiplier to 2, so a Pepper's 3 health becomes 6.
		for (int wave = 0; wave < 30; wave++) spawner.updateWave();
		Assert.Equal(2f, Globals.EnemyHealthMultiplier, 3);
		Assert.Equal(6, Enemy<Node2D>("Pepper", 0, -300).GetNode<Hurtbox>("Hurtbox").MaxHealth);
	}

	[Fact]
	public void EliteWavesAnnounceAndSpawnElites()
	{
		Open(Base);
		var spawner = Tree.CurrentScene.GetNode<EnemySpawner>("EnemySpawner");
		// The fifth wave is an elite wave: the title shows at once, and one frame later the elite
		// stands near EliteSpawn at (0, -150) with its EliteParticles.
		for (int wave = 0; wave < 5; wave++) spawner.updateWave();
		Assert.True(Title.Visible);
		Assert.Equal("Elite has spawned!", Title.Text);
		Frames(1);
		var elite = Assert.Single(Tree.GetNodesInGroup("enemies").OfType<ElitebleCharacterBody2D>());
		Assert.True(elite.IsElite);
		Assert.Contains(elite.GetType().Name, new[] { "Pepper", "Orange" });
		Assert.True(elite.GlobalPosition.DistanceTo(new Vector2(0, -150)) < 30);
		Assert.Contains(elite.GetChildren(), n => n.Name == "EliteParticles");
		for (int wave = 5; wave < 15; wave++) spawner.updateWave();
		// After fifteen waves in all, four elites are among the enemies.
		Assert.Equal(4, Tree.GetNodesInGroup("enemies").OfType<ElitebleCharacterBody2D>().Count(e => e.IsElite));
	}

	[Fact]
	public void WalkingOntoAnUpgradeAppliesIt()
	{
		Open(Base);
		var upgrade = GD.Load<PackedScene>("res://scenes/Upgrades/Upgrade.tscn").Instantiate<Upgrade>();
		upgrade.UpgradeType = UpgradeType.MaxHP;
		upgrade.GlobalPosition = new Vector2(0, -40);
		Tree.CurrentScene.AddChild(upgrade);
		Frames(1);
		Player.GlobalPosition = new Vector2(0, -40);
		Frames(1);
		// MaxHP raises both health and maximum from 100 to 110, shows its name as the title and is
		// recorded once in Upgrades.
		Assert.Equal((110, 110), (Player.Health, Player.MaxHealth));
		Assert.Equal("Max HP", Title.Text);
		Assert.Equal(new[] { UpgradeType.MaxHP }, Player.Upgrades);
		Assert.False(upgrade.IsInsideTree());
	}

	[Fact]
	public void KilledElitesDropOnlyUpgradesThePlayerCanStillTake()
	{
		var everyType = System.Enum.GetValues<UpgradeType>();
		// Each case fills every other type up to UpgradeTrigger.GetLimit, so the drop must be the
		// one left open: FasterGun with one use still free, or Medikit. Medikit is never stacked;
		// in the FasterGun case the player is at full health, and in the Medikit case at 60.
		foreach (var (left, health) in new[] { (UpgradeType.FasterGun, 100), (UpgradeType.Medikit, 60) })
		{
			Open(Base);
			Player.Health = health;
			foreach (var type in everyType.Where(t => t != left && t != UpgradeType.Medikit))
				Player.Upgrades.AddRange(Enumerable.Repeat(type, UpgradeTrigger.GetLimit(type)));
			if (left != UpgradeType.Medikit) Player.Upgrades.AddRange(Enumerable.Repeat(left, UpgradeTrigger.GetLimit(left) - 1));
			var elite = Enemy<Node2D>("Pepper", 0, -200, elite: true);
			Kill(elite);
			var drop = Assert.Single(All<Upgrade>());
			Assert.Equal(left, drop.UpgradeType);
			Assert.Equal(elite.GlobalPosition, drop.GlobalPosition);
			Assert.Equal($"res://assets/Upgrades/{UpgradeTrigger.GetIcon(left)}", drop.GetNode<Sprite2D>("FloatingItem").Texture.ResourcePath);
		}
		Open(Base);
		// Here every type but Medikit is at its limit and the player is at full health.
		foreach (var type in everyType.Where(t => t != UpgradeType.Medikit))
			Player.Upgrades.AddRange(Enumerable.Repeat(type, UpgradeTrigger.GetLimit(type)));
		var last = Enemy<Node2D>("Pepper", 0, -200, elite: true);
		// With nothing left to take, the kill drops nothing and the game goes on.
		var kill = new Thread(() => Kill(last)) { IsBackground = true };
		kill.Start();
		Assert.True(kill.Join(5000));
		Assert.Empty(All<Upgrade>());
	}

	/// <summary>
	/// The absolute angle in radians between a direction and an aim: for direction (1, 1) and aim
	/// (0, 1), the direction's angle of Pi/4 turned back by Pi/2 gives -Pi/4, so 0.785.
	/// </summary>
	private static float Off(Vector2 direction, Vector2 aim) => System.Math.Abs(direction.Normalized().Rotated(-aim.Angle()).Angle());

	[Fact]
	public void PepperWalksUntilItSeesThePlayerThenShoots()
	{
		Open(Base);
		var pepper = Enemy<Pepper>("Pepper", 0, -200);
		Frames(1);
		// With the player 200 px below, the pepper walks straight at it at 35; at 100 px it stops,
		// fires within 0.2 rad of straight down, and fires again after 500 ms.
		Assert.Equal(new Vector2(0, 35), pepper.Velocity);
		pepper.GlobalPosition = new Vector2(0, -100);
		Frames(1);
		Frames(1);
		Assert.Equal(Vector2.Zero, pepper.Velocity);
		var shot = Assert.Single(All<EnemyBullet>());
		Assert.InRange(Off(shot.Direc, new Vector2(0, 1)), 0, 0.2001f);
		Thread.Sleep(500);
		Frames(1);
		Assert.Equal(2, All<EnemyBullet>().Length);
		var elite = Enemy<Pepper>("Pepper", 100, 0, elite: true);
		Frames(1);
		var eliteShot = All<EnemyBullet>().Last();
		// An elite pepper's shot deals 2 at double scale, and its hurtbox is worth 30.
		Assert.Equal((2, new Vector2(2, 2), 30), (eliteShot.Damage, eliteShot.Scale, elite.GetNode<Hurtbox>("Hurtbox").Score));
	}

	[Fact]
	public void ARockBetweenHidesThePlayer()
	{
		Open(Base);
		// The rock at (-220, -60) stands between the pepper at y -140 and the player at y 0, so
		// the pepper keeps walking and fires nothing.
		Player.GlobalPosition = new Vector2(-220, 0);
		var pepper = Enemy<Pepper>("Pepper", -220, -140);
		Frames(1);
		Assert.Equal(new Vector2(0, 35), pepper.Velocity);
		Assert.Empty(All<EnemyBullet>());
	}

	[Fact]
	public void OrangeRushesPeelsAndBursts()
	{
		Open(Base);
		var orange = Enemy<Orange>("Orange", 0, -200);
		Frames(1);
		// The orange walks at 100 from 200 px away, rushes at 150 from 80 px, and stops to play
		// peel at 20 px.
		Assert.Equal(new Vector2(0, 100), orange.Velocity);
		orange.GlobalPosition = new Vector2(0, -80);
		Frames(1);
		Assert.Equal(new Vector2(0, 150), orange.Velocity);
		orange.GlobalPosition = new Vector2(0, -20);
		Frames(1);
		Assert.Equal((Vector2.Zero, "peel"), (orange.Velocity, orange.GetNode<AnimationPlayer>("AnimationPlayer").CurrentAnimation));
		// peel lasts 0.6 s, or 36 frames at 60 a second. By then the burst has taken 10 from the
		// player, who is within the DamagingBox's 40 px radius, and the sprite is hidden.
		Frames(36);
		Assert.Equal(90, Player.Health);
		Assert.False(orange.GetNode<Sprite2D>("Sprite2D").Visible);
		// The burst particles last 0.5 s, and 31 more frames later the orange has been freed.
		Frames(31);
		Assert.False(orange.IsInsideTree());
	}

	[Fact]
	public void EliteOrangeSurvivesItsBurst()
	{
		Open(Base);
		var orange = Enemy<Orange>("Orange", 0, -20, elite: true);
		Frames(1);
		// The player moves out of reach once the peel has begun; through the peel and burst frames
		// the elite survives and is back to walk.
		Player.GlobalPosition = new Vector2(0, 100);
		Frames(37 + 31);
		Assert.True(orange.IsInsideTree());
		Assert.Equal("walk", orange.GetNode<AnimationPlayer>("AnimationPlayer").CurrentAnimation);
	}

	[Fact]
	public void EggplantFiresUpToFourTimesASecond()
	{
		Open(Base);
		Enemy<Node2D>("Eggplant", 100, 0);
		Frames(1);
		Frames(1);
		var shot = Assert.Single(All<EnemyBullet>());
		// The eggplant 100 px to the right fires within 0.4 rad of due left, toward the player,
		// and fires again 250 ms later.
		Assert.InRange(Off(shot.Direc, new Vector2(-1, 0)), 0, 0.4001f);
		Thread.Sleep(250);
		Frames(1);
		Assert.Equal(2, All<EnemyBullet>().Length);
	}

	[Fact]
	public void PomegrenateShootsAroundACircleWhileWandering()
	{
		Open(Base);
		var pomegrenate = Enemy<Pomegrenate>("Pomegrenate", 0, -100);
		Frames(1);
		var shots = All<EnemyBullet>();
		// Eight shots 45° apart, starting straight down. Angles under Pi/2 are raised by 2 Pi so
		// the list climbs; for example, a shot to the right at 0 counts as 2 Pi, the entry for i =
		// 6.
		Assert.Equal(Enumerable.Range(0, 8).Select(i => Mathf.Pi / 2 + i * Mathf.Pi / 4), shots.Select(b => b.Direc.Angle()).Select(a => a < Mathf.Pi / 2 - 0.01f ? a + 2 * Mathf.Pi : a), new Near());
		Tree.Step(2);
		Frames(1);
		// After the 2 s WanderTimer, the pomegrenate is either standing or walking at 35.
		Assert.Contains(pomegrenate.Velocity.Length(), new[] { 0f, 35f });
		Enemy<Node2D>("Pomegrenate", 100, 0, elite: true);
		Frames(1);
		// An elite fires 16 shots in its first frame, twice the eight above.
		Assert.Equal(16, All<EnemyBullet>().Length - shots.Length);
	}

	[Fact]
	public void AvocadoVomitsThenTheVomitLiesStill()
	{
		Open(Base);
		Enemy<Node2D>("Avocado", 0, -100, elite: true);
		Frames(1);
		// The elite avocado fires vomit toward the player and straight away from it. The one
		// flying away stops after its 1 s flighttime and stays visible, and it is the only one
		// left.
		Assert.Equal(new[] { new Vector2(0, 1), new Vector2(0, -1) }, All<VomitBullet>().Select(v => v.Direc));
		var away = All<VomitBullet>()[1];
		Frames(61);
		var still = away.GlobalPosition;
		Frames(10);
		Assert.Equal(still, away.GlobalPosition);
		Assert.True(away.GetNode<Sprite2D>("Sprite2D").Visible);
		Assert.Single(All<VomitBullet>());
	}

	[Fact]
	public void LettuceFollowsAnEnemyAndHealsIt()
	{
		Open(Base);
		var pepper = Enemy<Node2D>("Pepper", -200, -200);
		var hurtbox = pepper.GetNode<Hurtbox>("Hurtbox");
		hurtbox.MaxHealth = 1;
		var lettuce = Enemy<CharacterBody2D>("Lettuce", -200, -160);
		Frames(1);
		// The lettuce 40 px below heals the pepper from 1 to 2 in the first frame and stands still
		// while it does.
		Assert.Equal(2, hurtbox.MaxHealth);
		Assert.Equal(Vector2.Zero, lettuce.Velocity);
		var zone = Assert.Single(lettuce.GetChildren().OfType<Healingzone>());
		// Moved to 100 px below the pepper, the lettuce walks up toward it at 35 and carries its
		// Healingzone along; 5 s later the zone is gone.
		lettuce.GlobalPosition = new Vector2(-200, -100);
		Frames(1);
		Assert.Equal(-35, lettuce.Velocity.Y, 0);
		Assert.Equal(lettuce.GlobalPosition, zone.GlobalPosition);
		Tree.Step(5);
		Assert.False(zone.IsInsideTree());
	}

	[Fact]
	public void HealingStopsAtTheStartingHealth()
	{
		Open(Base);
		var hurtbox = Enemy<Node2D>("Pepper", -200, -200).GetNode<Hurtbox>("Hurtbox");
		Enemy<Node2D>("Lettuce", -200, -160);
		Frames(1);
		// Starting at full health, the pepper gains nothing, since healing stops at MaxMaxHealth.
		Assert.Equal(hurtbox.MaxMaxHealth, hurtbox.MaxHealth);
	}

	[Fact]
	public void EveryVegetableDiesIntoParticles()
	{
		Open(Base);
		foreach (var type in new[] { "Pepper", "Orange", "Eggplant", "Pomegrenate", "Avocado", "Lettuce" })
		{
			var enemy = Enemy<Node2D>(type, 0, -250);
			Frames(1);
			Kill(enemy);
			Assert.False(enemy.IsInsideTree(), type);
		}
		// All six kills leave DeathParticles; their 0.5 s lifetime ends within 31 frames, when
		// onFinished, connected to Finished in the scene, removes them.
		Assert.Equal(6, All<DeathParticles>().Length);
		Frames(31);
		Assert.Empty(All<DeathParticles>());
	}
}
