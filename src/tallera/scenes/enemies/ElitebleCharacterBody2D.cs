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
        var player = Globals.Player;
        // Rerolls a Medikit above 60% health, or any type the player already holds at its limit;
        // && binds before ||.
        bool Rerolled(UpgradeType type) => type == UpgradeType.Medikit && player.Health > player.MaxHealth * 0.6 || player.Upgrades.Count(u => u == type) >= UpgradeTrigger.GetLimit(type);
        // No upgrade drops when the roll below would reject every type.
        if (Enum.GetValues<UpgradeType>().All(Rerolled))
            return;
        var upgrade = (PackedScene)GD.Load("res://scenes/Upgrades/Upgrade.tscn");
        var upgradeInstanced = upgrade.Instantiate<Upgrade>();
        upgradeInstanced.GlobalPosition = GlobalPosition;
        
        UpgradeType randomUpgrade;
        // The check above makes sure some type passes, so the loop ends.
        do
        {
	        // NextInt64(n) yields 0 to n-1, so the cast relies on enum values running from 0
	        // without gaps.
	        randomUpgrade = (UpgradeType)new Random().NextInt64(
	                                              Enum.GetValues(typeof(UpgradeType)).Length);
        } while (Rerolled(randomUpgrade));
        upgradeInstanced.UpgradeType = randomUpgrade;

        var iconPath = UpgradeTrigger.GetIcon(randomUpgrade);
        upgradeInstanced.GetNode<Sprite2D>("FloatingItem").Texture =
	        GD.Load<Texture2D>("res://assets/Upgrades/" + iconPath);
        GetTree().CurrentScene.CallDeferred("add_child", upgradeInstanced);
    }
}
