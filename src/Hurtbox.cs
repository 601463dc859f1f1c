using Godot;
using tallera.interfaces;

public partial class Hurtbox : Area2D
{
	[Export] public int MaxHealth = 1;
	public int MaxMaxHealth;
	[Export] public PackedScene HurtText {get; set;}
	[Export] public int Score {get; set;} = 1;
	[Export] public Color ParticleColor {get; set;}

	// Called When hurtbox is damaged
	[Signal]
	public delegate void HurtboxDamagedEventHandler(int damage);
	// Called when hurtbox is destroyed
	[Signal]
	public delegate void HurtboxDestroyedEventHandler(Color color);

	// Called when the node enters the scene tree for the first time.
	public override void _Ready()
	{
		HurtboxDestroyed += c => Globals.Score += Score;
		// MaxHealth is used as current health from here on. The cast truncates, so with 1 and a
		// multiplier of 0.5 it becomes 0.
		MaxHealth = (int)(MaxHealth * Globals.EnemyHealthMultiplier);
		// MaxMaxHealth keeps the starting health with the difficulty multiplier applied, as the cap
		// for healing.
		MaxMaxHealth = MaxHealth;
	}

	public override void _Process(double delta)
	{
	}

	public void area_shape_entered(Rid area_rid, Area2D area, int area_shape_index, int local_shape_index)
	{
		Node CurrentScene = GetTree().CurrentScene;

		if (area is not Damaging AD) return;

		if (area is IBullet B)
		{
			GetNode<AudioStreamPlayer2D>("HitboxSound").Play();
			GpuParticles2D HitParticles = GD.Load<PackedScene>("res://scenes/HitParticles.tscn").Instantiate() as GpuParticles2D;
			Vector2 N_Direc = (B.Direc) * -1;
			ParticleProcessMaterial PM = (ParticleProcessMaterial)HitParticles.ProcessMaterial;
			PM.Direction = new Vector3(N_Direc.X, N_Direc.Y, 0);
			PM.Color = ParticleColor;
			HitParticles.Emitting = true;
			HitParticles.GlobalPosition = area.GlobalPosition;
			CurrentScene.AddChild(HitParticles);
		}
		// An RPGBullet is left alive after the hit, while every other damaging area is freed on
		// contact.
		if (area is not RPGBullet)
		{
			area.QueueFree();
		}
		MaxHealth -= AD.Damage;
		HurtText HT = (HurtText)HurtText.Instantiate();
		HT.Text = AD.Damage.ToString();
		HT.GlobalPosition = GlobalPosition + new Vector2(0f, -20f);
		CurrentScene.AddChild(HT);
		EmitSignal(SignalName.HurtboxDamaged, AD.Damage);
		// Only the hit that brings health to zero or below destroys: later hits in the same frame,
		// before the enemy is freed, must not add Score again.
		if (MaxHealth <= 0 && MaxHealth + AD.Damage > 0) EmitSignal(SignalName.HurtboxDestroyed, ParticleColor);
	}
}
