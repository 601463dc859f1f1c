/*
 * Tests of moving, aiming, the four weapons and damage between the player, enemies and shots, each
 * run on the base scene that the GameTest helpers open. A test sets the player's stats, spawns
 * enemies or shots at fixed points, presses input actions and steps frames. It then checks
 * positions, health, score and which nodes are still in the tree. Weapon cooldowns are met by
 * sleeping the thread before a shot, as ShootOnce does, while movement and flight are measured in
 * stepped frames. Hold swaps weapons the way a player does, by walking over the base scene's
 * pickups.
 */
using System.Linq;
using System.Threading;
using Godot;
using Scenes;
using tallera;
using Xunit;

public class CombatTests : GameTest
{
	private const string Pepper = "res://scenes/enemies/Pepper.tscn";
	private const string Lettuce = "res://scenes/enemies/Lettuce.tscn";

	/// <summary>Walks the player onto the weapon pickup of the base scene, then back to the middle.</summary>
	private static void Hold(string gun)
	{
		// One frame standing on the pickup lets it take effect; stepping again after moving back
		// to Vector2.Zero leaves the player where the tests' mouse positions and enemy placements
		// expect it.
		Player.GlobalPosition = Tree.CurrentScene.GetNode<Node2D>(gun + "Pickup").GlobalPosition;
		Frames(1);
		Player.GlobalPosition = Vector2.Zero;
		Frames(1);
	}

	/// <summary>Holds fire for one frame once the wall-clock cooldown has passed.</summary>
	private static void ShootOnce(int waitMs)
	{
		// Sleeping first lets the weapon's cooldown run out on the wall clock before the shot is
		// tried.
		Thread.Sleep(waitMs);
		Input.ActionPress("shoot");
		Frames(1);
		// Releasing right after one frame keeps the caller's later Frames calls from firing again.
		Input.ActionRelease("shoot");
	}

	private static Hurtbox HurtboxOf(Node enemy) => enemy.GetNode<Hurtbox>("Hurtbox");

	[Fact]
	public void MoveKeysMoveThePlayerAtItsSpeed()
	{
		Open(Base);
		Input.ActionPress("move_left");
		Frames(30);
		// Thirty frames make half a second at 60 a second, so moving left at Speed ends Speed / 2
		// left of the origin, checked to two decimals.
		Assert.Equal(-Player.Speed / 2, Player.GlobalPosition.X, 2);
		Assert.Equal(0, Player.GlobalPosition.Y);
	}

	[Fact]
	public void GunFiresOnItsCooldownTowardTheMouseAndWallsStopBullets()
	{
		Open(Base);
		// A 0.3 s cooldown: the first pressed frame fires nothing, and only after a 300 ms sleep
		// does exactly one bullet appear.
		Player.GunAttackSpeed = 0.3f;
		var light = Player.GetNode<PointLight2D>("Gun/gunsprite/schiesslicht");
		// This point is the centre of a rock in the base scene, so the shot flies straight at a
		// wall.
		Input.WarpMouse(new Vector2(60, -220));
		Input.ActionPress("shoot");
		Frames(1);
		Assert.Empty(All<bullet>());
		Thread.Sleep(300);
		Frames(1);
		Frames(1);
		var shot = Assert.Single(All<bullet>());
		Assert.True(light.Enabled);
		Input.ActionRelease("shoot");
		// The direction follows the normalized aim: (60, -220) has a length of about 228, giving a
		// Y of about -0.965.
		Assert.Equal(new Vector2(60, -220).Normalized().Y, shot.Direc.Y, 3);
		Frames(14);
		// The expected 400 * 15 / 60 = 100 px is fifteen sixtieths of a second at 400 px per
		// second, one frame more than the 14 just stepped.
		Assert.Equal(400 * 15 / 60f, shot.GlobalPosition.Length(), 1);
		Thread.Sleep(100);
		// Thirty more frames would carry a free shot 200 px further, past the rock's edge about
		// 212 px out (228 to its centre minus its 16 px radius), so the shot being gone shows the
		// wall stopped it.
		Frames(30);
		Assert.False(light.Enabled);
		Assert.False(shot.IsInsideTree());
	}

	[Fact]
	public void AimStickWinsOverTheMouseAndFires()
	{
		Open(Base);
		Input.WarpMouse(new Vector2(100, 0));
		// With the player at the origin, a mouse at (100, 0) aims along (1, 0), and the mouse
		// alone does not count as shooting.
		Assert.Equal(new Vector2(1, 0), InputUtils.GetAimVector(Player));
		Assert.False(InputUtils.IsShooting());
		// Pressing an aim action both overrides the mouse aim and counts as shooting.
		Input.ActionPress("aim_up");
		Assert.Equal(new Vector2(0, -1), InputUtils.GetAimVector(Player));
		Assert.True(InputUtils.IsShooting());
	}

	[Fact]
	public void ShotgunFansItsPellets()
	{
		Open(Base);
		Hold("Shotgun");
		// With a 0.1 s cooldown met by ShootOnce(100) and one extra pellet, a single shot makes
		// six pellets.
		Player.ShotgunAttackSpeed = 0.1f;
		Player.ExtraShotgunBullets = 1;
		Player.ShotgunProjectileScale = 2;
		Input.WarpMouse(new Vector2(100, 0));
		ShootOnce(100);
		var pellets = All<ShotgunBullet>();
		Assert.Equal(6, pellets.Length);
		float step = Mathf.Pi / 16;
		// Pellets alternate sides in half steps of Pi / 16: the third is at -1 step, about -0.196
		// rad, and the sixth at +2.5 steps, about 0.491 rad.
		Assert.Equal(new[] { 0, 0.5f, -1, 1.5f, -2, 2.5f }.Select(n => n * step), pellets.Select(p => p.Direc.Angle()), new Near());
		// ShotgunProjectileScale sets each pellet's Scale on both axes.
		Assert.All(pellets, p => Assert.Equal(new Vector2(2, 2), p.Scale));
	}

	[Fact]
	public void MinigunSpinsUpWhileHeldAndResetsAfterAPause()
	{
		Open(Base);
		Hold("Minigun");
		Player.MinigunProjectileScale = 3;
		Input.WarpMouse(new Vector2(0, 100));
		// The sleep lets any cooldown on the newly held minigun run out before the trigger is
		// held.
		Thread.Sleep(350);
		Input.ActionPress("shoot");
		Frames(1);
		Frames(150);
		// spun counts the bullets fired while the trigger was held through the frames so far.
		int spun = All<bullet>().Length;
		Thread.Sleep(100);
		Frames(1);
		// Once it has been held, a 100 ms gap is enough for exactly one more bullet.
		Assert.Equal(spun + 1, All<bullet>().Length);
		Thread.Sleep(350);
		Frames(1);
		Thread.Sleep(100);
		Frames(1);
		// Across the 350 ms pause and the 100 ms gap after it, only one bullet is added, so after
		// the pause 100 ms is no longer enough between shots.
		Assert.Equal(spun + 2, All<bullet>().Length);
		Assert.All(All<bullet>(), b =>
		{
			// Every minigun bullet deals 1, takes MinigunProjectileScale as its Scale, and leaves
			// within 0.15 rad of straight down, the direction of the mouse at (0, 100).
			Assert.Equal((1, new Vector2(3, 3)), (b.Damage, b.Scale));
			Assert.InRange(b.Direc.Angle() - Mathf.Pi / 2, -0.1501f, 0.1501f);
		});
	}

	[Fact]
	public void RocketArmsLateThenItsBlastHitsEachHurtboxInReachOnce()
	{
		Open(Base);
		Hold("RPG");
		Player.RPGAttackSpeed = 0.05f;
		// Four lettuces stand on or near the path up from the player: one just above it at y -20,
		// a pair at y -120 and one far off at y -300. MaxHealth 100 keeps each alive so its damage
		// can be read.
		var enemies = new[] { (0, -20), (0, -120), (40, -120), (0, -300) }.Select(p => Spawn<Node2D>(Lettuce, p.Item1, p.Item2)).ToArray();
		foreach (var enemy in enemies) HurtboxOf(enemy).MaxHealth = 100;
		Input.WarpMouse(new Vector2(0, -400));
		ShootOnce(100);
		var rocket = Assert.Single(All<RPGBullet>());
		Frames(20);
		Thread.Sleep(150);
		Frames(10);
		// The lettuce at y -20 is passed before the rocket can collide and the one at y -300 lies
		// beyond the blast, so only the pair at y -120 loses 10, once each.
		Assert.Equal(new[] { 100, 90, 90, 100 }, enemies.Select(e => HurtboxOf(e).MaxHealth));
		Assert.Equal(100, Player.Health);
		Frames(30);
		Assert.False(rocket.IsInsideTree());
	}

	[Fact]
	public void RocketThatKillsAnEnemyExplodesWhereItStood()
	{
		Open(Base);
		Hold("RPG");
		Player.RPGAttackSpeed = 0.05f;
		var peppers = new[] { Spawn<Node2D>(Pepper, 0, -120), Spawn<Node2D>(Pepper, 24, -120) };
		Input.WarpMouse(new Vector2(0, -400));
		ShootOnce(100);
		var rocket = Assert.Single(All<RPGBullet>());
		Frames(30);
		Assert.All(peppers, pepper => Assert.False(pepper.IsInsideTree()));
		// The rocket stays between -125 and -95 in Y, near the peppers at -120, instead of flying
		// on toward the mouse at y -400.
		Assert.InRange(rocket.GlobalPosition.Y, -125, -95);
	}

	[Fact]
	public void RocketBlastHurtsThePlayerUnlessImmune()
	{
		foreach (var selfDamage in new[] { true, false })
		{
			Open(Base);
			Hold("RPG");
			Player.RPGAttackSpeed = 0.05f;
			// With RPGDamage at 0.5 and RPGExplosionScale at 2, the blast around the lettuce at y
			// -60 reaches the player at the origin. With self-damage on, the player loses 5, half
			// the 10 the lettuces lost in the rocket test above, and with it off nothing.
			Player.RPGDamage = 0.5f;
			Player.RPGExplosionScale = 2;
			Player.RPGSelfDamage = selfDamage;
			Spawn<Node2D>(Lettuce, 0, -60);
			Input.WarpMouse(new Vector2(0, -400));
			ShootOnce(100);
			Frames(12);
			Assert.Equal(selfDamage ? 95 : 100, Player.Health);
		}
	}

	[Fact]
	public void WalkingOntoAPickupSwapsTheGunAndItsIcon()
	{
		foreach (var (type, gun) in new[] { ("Shotgun", typeof(Shotgun)), ("Minigun", typeof(Minigun)), ("RPG", typeof(RPGLauncher)) })
		{
			Open(Base);
			Hold(type);
			// The new weapon is the player's last child and the starting gun node is gone. The HUD
			// icon is the same texture that Registry keeps under the pickup type, and that pickup
			// has left the scene.
			Assert.Equal(gun, Player.GetChildren().Last().GetType());
			Assert.DoesNotContain(Player.GetChildren(), n => n is global::gun);
			Assert.Same(Registry.GunIcons[type], Tree.CurrentScene.GetNode<TextureRect>("Hud/GunIcon").Texture);
			Assert.DoesNotContain(All<Pickup>(), p => p.PickupType == type);
		}
	}

	[Fact]
	public void BulletsHurtAndKillEnemies()
	{
		Open(Base);
		var pepper = Spawn<Node2D>(Pepper, 0, -100);
		Player.GunAttackSpeed = 0.01f;
		Input.WarpMouse(new Vector2(0, -100));
		ShootOnce(20);
		Frames(20);
		// The pepper starts at 3 health from its scene; one bullet leaves it at 1, so a gun bullet
		// does 2, which the hurt text shows, and the bullet is used up.
		Assert.Equal(1, HurtboxOf(pepper).MaxHealth);
		Assert.Empty(All<bullet>());
		var hurtText = Assert.Single(All<HurtText>());
		Assert.Equal("2", hurtText.Text);
		var material = (ParticleProcessMaterial)Assert.Single(All<GpuParticles2D>(), p => p.Name == "HitParticles").ProcessMaterial;
		// The hit particles point along +Y, which is down in Godot's 2D coordinates, while the
		// bullet flew up.
		Assert.Equal(new Vector3(0, 1, 0), material.Direction);
		ShootOnce(20);
		Frames(20);
		Assert.False(pepper.IsInsideTree());
		// The second hit kills the pepper and adds its score of 1; the death particles take the
		// hurtbox's ParticleColor.
		Assert.Equal(1, Globals.Score);
		Assert.Equal(HurtboxOf(pepper).ParticleColor, ((ParticleProcessMaterial)Assert.Single(All<DeathParticles>()).ProcessMaterial).Color);
	}

	[Fact]
	public void BulletsSpareTheirOwnSide()
	{
		Open(Base);
		var pepper = Spawn<Node2D>(Pepper, 0, -100);
		// Each bullet starts on its own side: the enemy's shot on the pepper and the player's shot
		// on the player, moving right. After a frame, no one is hurt and the enemy's shot is still
		// there.
		var enemyBullet = Spawn<EnemyBullet>(SceneFiles.EnemyBullet, 0, -100);
		var playerBullet = Spawn<bullet>(SceneFiles.Bullet, 0, 0);
		playerBullet.Direc = new Vector2(1, 0);
		Frames(1);
		Assert.Equal(3, HurtboxOf(pepper).MaxHealth);
		Assert.True(enemyBullet.IsInsideTree());
		Assert.Equal(100, Player.Health);
	}

	[Fact]
	public void EnemyShotsHurtThePlayerUntilTheGameIsOver()
	{
		Open(Base);
		Spawn<EnemyBullet>(SceneFiles.EnemyBullet, 0, 0);
		Spawn<VomitBullet>(SceneFiles.VomitBullet, 0, 0);
		Frames(1);
		// An enemy bullet and a vomit shot placed on the player together take 2 health, and both
		// shots are removed.
		Assert.Equal(98, Player.Health);
		Assert.Empty(All<EnemyBullet>());
		Assert.Empty(All<VomitBullet>());
		// At 1 health the next hit ends the game, and the Gameover screen becomes the current
		// scene, showing the score in its Score label.
		Player.Health = 1;
		Globals.Score = 5;
		Spawn<EnemyBullet>(SceneFiles.EnemyBullet, 0, 0);
		Frames(1);
		Assert.Equal("Score: 5", Tree.CurrentScene.GetNode<Label>("CenterContainer/VBoxContainer/Score").Text);
	}
}
