// Stand-in for the game's scene files (.tscn): each scene's node tree built in code and
// registered under its res:// path, with the exported values and the signal connections that
// the scene files would make. Art and sound are blank placeholders.
using System;
using Godot;
using tallera;

namespace Scenes;

public static class SceneFiles
{
	public const string Bullet = "res://scenes/weapons/bullet.tscn";
	public const string ShotgunBullet = "res://scenes/weapons/ShotgunBullet.tscn";
	public const string RPGBullet = "res://scenes/weapons/RPGBullet.tscn";
	public const string EnemyBullet = "res://scenes/enemies/EnemyBullet.tscn";
	public const string VomitBullet = "res://scenes/enemies/VomitBullet.tscn";
	public const string HurtText = "res://scenes/HurtText.tscn";
	/// <summary>The NavOverlay's cells run from -Cells to Cells - 1 on each axis, 16 px each.</summary>
	public const int Cells = 20;

	public static void Register()
	{
		PackedScene.Register(Project.MainScene, MainMenu);
		PackedScene.Register("res://base.tscn", Base);
		PackedScene.Register("res://scenes/Gui/Gameover.tscn", Gameover);
		PackedScene.Register("res://scenes/Gui/Scoreboard.tscn", Scoreboard);
		PackedScene.Register("res://scenes/weapons/gun.tscn", () => Weapon(new gun(), "gun", Bullet));
		PackedScene.Register("res://scenes/weapons/Shotgun.tscn", () => Weapon(new Shotgun(), "Shotgun", ShotgunBullet));
		PackedScene.Register("res://scenes/weapons/Minigun.tscn", () => Weapon(new Minigun(), "Minigun", Bullet));
		PackedScene.Register("res://scenes/weapons/RPGLauncher.tscn", () =>
		{
			var launcher = Weapon(new RPGLauncher(), "RPGLauncher", RPGBullet);
			launcher.Add("GunSound", new AudioStreamPlayer2D { Stream = Sound("rpg-shot") });
			return launcher;
		});
		PackedScene.Register(Bullet, () => Projectile(new bullet(), "bullet", 3));
		PackedScene.Register(ShotgunBullet, () => Projectile(new ShotgunBullet(), "ShotgunBullet", 3));
		PackedScene.Register(EnemyBullet, () => Projectile(new EnemyBullet(), "EnemyBullet", 3));
		PackedScene.Register(RPGBullet, Rocket);
		PackedScene.Register(VomitBullet, Vomit);
		PackedScene.Register("res://scenes/enemies/Pepper.tscn", () =>
		{
			var pepper = new Pepper();
			return Enemy(pepper, "Pepper", 3, 1, new Color(0.9f, 0.1f, 0.1f), pepper.onDestroyed);
		});
		PackedScene.Register("res://scenes/enemies/Orange.tscn", Orange);
		PackedScene.Register("res://scenes/enemies/Eggplant.tscn", () =>
		{
			var eggplant = new Eggplant();
			return Enemy(eggplant, "Eggplant", 5, 2, new Color(0.4f, 0.1f, 0.5f), eggplant.onDestroyed);
		});
		PackedScene.Register("res://scenes/enemies/Pomegrenate.tscn", Pomegrenate);
		PackedScene.Register("res://scenes/enemies/Avocado.tscn", () =>
		{
			var avocado = new Avocado();
			return Enemy(avocado, "Avocado", 6, 3, new Color(0.3f, 0.5f, 0.1f), avocado.onDestroyed, VomitBullet);
		});
		PackedScene.Register("res://scenes/enemies/Lettuce.tscn", Lettuce);
		PackedScene.Register("res://scenes/HitParticles.tscn", () => Particles(new GpuParticles2D { Name = "HitParticles" }));
		PackedScene.Register("res://scenes/DeathParticles.tscn", () =>
		{
			var particles = Particles(new DeathParticles { Name = "DeathParticles" });
			particles.Finished += particles.onFinished;
			return particles;
		});
		PackedScene.Register("res://scenes/EliteParticles.tscn", () =>
			Particles(new GpuParticles2D { Name = "EliteParticles", Emitting = true }, oneShot: false));
		PackedScene.Register(HurtText, () => new HurtText { Name = "HurtText" });
		PackedScene.Register("res://scenes/Upgrades/Upgrade.tscn", () =>
		{
			var upgrade = new Upgrade { Name = "Upgrade" };
			Shape(upgrade.Add("Area2D", new Area2D()), 8);
			FloatingItem(upgrade);
			return upgrade;
		});
		PackedScene.Register("res://Healingzone.tscn", () =>
		{
			var zone = new Healingzone { Name = "Healingzone" };
			zone.Add("Timer", new Godot.Timer { WaitTime = 5, OneShot = true });
			Shape(zone, 40);
			return zone;
		});
	}

	public static T Add<T>(this Node parent, string name, T node) where T : Node
	{
		node.Name = name;
		parent.AddChild(node);
		return node;
	}

	private static void Shape(Node parent, float radius) =>
		parent.Add("CollisionShape2D", new CollisionShape2D { Shape = new CircleShape2D { Radius = radius } });

	private static AudioStream Sound(string name)
	{
		var sound = GD.Load<AudioStream>($"res://assets/sounds/{name}.wav");
		// Every sound lasts 0.5 s here, whatever the length of the file.
		sound.Length = 0.5;
		return sound;
	}

	private static Button Button(Node parent, string name, Action onPressed)
	{
		var button = parent.Add(name, new Button { Text = name });
		button.Pressed += onPressed;
		return button;
	}

	private static Node Screen(MarginContainer screen, string name, Action<VBoxContainer> fill)
	{
		screen.Name = name;
		fill(screen.Add("CenterContainer", new CenterContainer()).Add("VBoxContainer", new VBoxContainer()));
		return screen;
	}

	private static Node MainMenu()
	{
		var menu = new MainMenu();
		return Screen(menu, "MainMenu", box =>
		{
			Button(box, "Play", menu.onPlayButtonPressed);
			Button(box, "Scoreboard", menu.onScoreboardButtonPressed);
			Button(box, "Quit", menu.onQuitButtonPressed);
		});
	}

	private static Node Gameover()
	{
		var gameover = new Gameover();
		return Screen(gameover, "Gameover", box =>
		{
			box.Add("Score", new Label());
			box.Add("Name", new LineEdit());
			Button(box, "Submit", gameover.onSubmit);
		});
	}

	private static Node Scoreboard()
	{
		var scoreboard = new Scoreboard();
		return Screen(scoreboard, "Scoreboard", box =>
		{
			box.Add("Scores", new Label());
			Button(box, "Back", scoreboard.onBackButtonPressed);
		});
	}

	private static Node Base()
	{
		var game = new Game { Name = "base" };
		var world = game.Add("World", new Node2D());
		var navOverlay = world.Add("NavOverlay", new TileMap());
		for (int x = -Cells; x < Cells; x++)
			for (int y = -Cells; y < Cells; y++)
				navOverlay.SetCell(0, new Vector2I(x, y), 0);
		foreach (var position in new[] { new Vector2(-220, -60), new Vector2(220, 60), new Vector2(-60, 220), new Vector2(60, -220) })
			Shape(world.Add("Rock", new StaticBody2D { Position = position }), 16);

		var player = game.Add("Player", new player { UniqueNameInOwner = true });
		Shape(player, 8);
		Shape(player.Add("Area2D", new Area2D()), 10);
		player.Add("Gun", GD.Load<PackedScene>("res://scenes/weapons/gun.tscn").Instantiate());

		var hud = game.Add("Hud", new HUD());
		hud.Add("Stats", new Label());
		hud.Add("Title", new Label());
		hud.Add("TitleTimer", new Godot.Timer { WaitTime = 3, OneShot = true });
		hud.Add("GunIcon", new TextureRect());

		var spawner = game.Add("EnemySpawner", new EnemySpawner());
		spawner.Add("Timer", new Godot.Timer { WaitTime = 3, Autostart = true }).Timeout += spawner.Timeout;
		spawner.Add("NavPos", new Node2D()).Add("NavigationAgent2D", new NavigationAgent2D());
		game.Add("EliteSpawn", new Node2D { UniqueNameInOwner = true, Position = new Vector2(0, -150) });

		WeaponPickup(game, "Shotgun", "res://assets/shotgun-item.png", new Vector2(-100, 100));
		WeaponPickup(game, "Minigun", "res://assets/minigun-item.png", new Vector2(0, 120));
		WeaponPickup(game, "RPG", "res://assets/rpg-item.png", new Vector2(100, 100));
		return game;
	}

	private static void WeaponPickup(Node game, string type, string icon, Vector2 position)
	{
		var pickup = game.Add(type + "Pickup", new Pickup { IsWeapon = true, PickupType = type, PickupTexture = GD.Load<Texture2D>(icon), Position = position });
		Shape(pickup, 8);
		FloatingItem(pickup);
	}

	private static void FloatingItem(Node parent) =>
		parent.Add("FloatingItem", new FloatingItem()).Add("Shadow", new Sprite2D());

	private static Node2D Weapon(Node2D weapon, string name, string bulletScene)
	{
		weapon.Name = name;
		weapon.Set("BulletScene", GD.Load<PackedScene>(bulletScene));
		weapon.Add("gunsprite", new Sprite2D()).Add("schiesslicht", new PointLight2D { Enabled = false });
		return weapon;
	}

	private static Area2D Projectile(Area2D projectile, string name, float radius)
	{
		projectile.Name = name;
		Shape(projectile, radius);
		var decay = projectile.Add("Decay", new Decay { WaitTime = 3, OneShot = true, Autostart = true });
		decay.Timeout += decay.onTimeout;
		return projectile;
	}

	private static Node Rocket()
	{
		var rocket = new RPGBullet { Name = "RPGBullet", CollisionLayer = 0, CollisionMask = 0 };
		rocket.Add("collisionchange", new Godot.Timer { WaitTime = 0.15, OneShot = true, Autostart = true });
		rocket.Add("ExplosionTimer", new Godot.Timer { WaitTime = 2, OneShot = true, Autostart = true }).Timeout += rocket._on_RPG_explosion_timer_timeout;
		rocket.Add("GPUParticles2D", Particles(new GpuParticles2D()));
		rocket.Add("Sprite2D", new Sprite2D());
		rocket.Add("ExplosionSound", new AudioStreamPlayer2D { Stream = Sound("explosion") });
		Shape(rocket, 4);
		return rocket;
	}

	private static Node Vomit()
	{
		var vomit = new VomitBullet { Name = "VomitBullet" };
		vomit.Add("flighttime", new Godot.Timer { WaitTime = 1, OneShot = true, Autostart = true });
		vomit.Add("Sprite2D", new Sprite2D());
		vomit.Add("GPUParticles2D", new GpuParticles2D { Emitting = true });
		Shape(vomit, 4);
		return vomit;
	}

	private static T Particles<T>(T particles, bool oneShot = true) where T : GpuParticles2D
	{
		particles.OneShot = oneShot;
		particles.Lifetime = 0.5;
		particles.ProcessMaterial = new ParticleProcessMaterial();
		return particles;
	}

	/// <summary>What every enemy scene has; Hurtbox's area_shape_entered is connected here.</summary>
	private static T Enemy<T>(T enemy, string name, int health, int score, Color color, Hurtbox.HurtboxDestroyedEventHandler onDestroyed = null, string bulletScene = EnemyBullet) where T : CharacterBody2D
	{
		enemy.Name = name;
		enemy.AddToGroup("enemies");
		var animations = enemy.Add("AnimationPlayer", new AnimationPlayer());
		animations.AddAnimation("walk", 0.8, true);
		animations.AddAnimation("idle", 0.8, true);
		enemy.Add("NavigationAgent2D", new NavigationAgent2D());
		enemy.Add("Sprite2D", new Sprite2D());
		if (enemy is not global::Orange) enemy.Add("RayCast2D", new RayCast2D());
		Shape(enemy, 10);
		var hurtbox = enemy.Add("Hurtbox", new Hurtbox { MaxHealth = health, Score = score, ParticleColor = color, HurtText = GD.Load<PackedScene>(HurtText) });
		hurtbox.Add("HitboxSound", new AudioStreamPlayer2D { Stream = Sound("hit") });
		Shape(hurtbox, 10);
		hurtbox.AreaShapeEntered += (rid, area, areaShape, localShape) => hurtbox.area_shape_entered(rid, area, (int)areaShape, (int)localShape);
		var audio = enemy.Add("EnemyAudioPlayer", new EnemyAudioPlayer());
		audio.Add("Timer", new Godot.Timer { OneShot = true });
		for (int i = 0; i < 3; i++)
			audio.Add(i.ToString(), new AudioStreamPlayer2D { Stream = Sound($"{name}{i}") });
		if (enemy is not global::Orange) enemy.Set("bulletScene", GD.Load<PackedScene>(bulletScene));
		if (onDestroyed != null) hurtbox.HurtboxDestroyed += onDestroyed;
		return enemy;
	}

	private static Node Orange()
	{
		var orange = Enemy(new Orange(), "Orange", 2, 1, new Color(1, 0.6f, 0));
		var animations = orange.GetNode<AnimationPlayer>("AnimationPlayer");
		animations.AddAnimation("peel", 0.6, false);
		animations.AnimationFinished += orange.onAnimationFinished;
		var damagingBox = orange.Add("DamagingBox", new DamagingBox { Damage = 10 });
		Shape(damagingBox, 40);
		((Area2D)damagingBox).AreaEntered += damagingBox.AreaEntered;
		((Area2D)damagingBox).AreaExited += damagingBox.AreaExited;
		orange.Add("GPUParticles2D", Particles(new GpuParticles2D())).Finished += orange.onParticlesDone;
		return orange;
	}

	private static Node Pomegrenate()
	{
		var pomegrenate = Enemy(new Pomegrenate(), "Pomegrenate", 6, 3, new Color(0.6f, 0, 0.2f));
		pomegrenate.Add("WanderTimer", new Godot.Timer { WaitTime = 2, Autostart = true });
		return pomegrenate;
	}

	private static Node Lettuce()
	{
		var lettuce = Enemy(new Lettuce(), "Lettuce", 4, 2, new Color(0.5f, 0.9f, 0.3f));
		lettuce.Add("GPUParticles2D", Particles(new GpuParticles2D()));
		return lettuce;
	}
}
