using System;
using System.Linq;
using Godot;
using tallera.scenes.Upgrades;

namespace tallera.scenes.enemies;

public partial class ElitebleCharacterBody2D : CharacterBody2D
{
    public bool IsElite { get; set; }

    public virtual void MakeElite()
    {
        IsElite = true;
    }

    protected void AddEliteParticles()
    {
        var particles = (PackedScene)GD.Load("res://scenes/EliteParticles.tscn");
        var particlesInstanced = particles.Instantiate<Node2D>();
        CallDeferred("add_child", particlesInstanced);
    }
    
    protected void SpawnUpgrade()
    {
        var upgrade = (PackedScene)GD.Load("res://scenes/Upgrades/Upgrade.tscn");
        var upgradeInstanced = upgrade.Instantiate<Upgrade>();
        upgradeInstanced.GlobalPosition = GlobalPosition;
        
        var player = Globals.Player;
        UpgradeType randomUpgrade;
        // Rerolls a Medikit above 60% health, or any type the player already holds at its limit;
        // && binds before ||. The loop only exits once some type is under its limit.
        do
        {
	        // NextInt64(n) yields 0 to n-1, so the cast relies on enum values running from 0
	        // without gaps.
	        randomUpgrade = (UpgradeType)new Random().NextInt64(
	                                              Enum.GetValues(typeof(UpgradeType)).Length);
        } while (randomUpgrade == UpgradeType.Medikit && player.Health > player.MaxHealth * 0.6 || player.Upgrades.Count(u => u == randomUpgrade) >= UpgradeTrigger.GetLimit(randomUpgrade));
        upgradeInstanced.UpgradeType = randomUpgrade;

        var iconPath = UpgradeTrigger.GetIcon(randomUpgrade);
        upgradeInstanced.GetNode<Sprite2D>("FloatingItem").Texture =
	        GD.Load<Texture2D>("res://assets/Upgrades/" + iconPath);
        GetTree().CurrentScene.CallDeferred("add_child", upgradeInstanced);
    }
}
