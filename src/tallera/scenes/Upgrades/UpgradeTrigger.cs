/*
 * Holds a static table that maps each UpgradeType to an effect on the player, a display title, a
 * pick limit and an icon file name. _Ready fills the table and stores this node as the static
 * Instance, so ApplyUpgrade, GetLimit and GetIcon work only after the node enters the tree.
 * ApplyUpgrade runs the effect, appends the type to the player's Upgrades list and shows the title
 * through the current scene's Hud node.
 */
using System;
using System.Collections.Generic;
using Godot;

namespace tallera.scenes.Upgrades;

public enum UpgradeType
{
    Medikit,
    MaxHP,
    MaxMS,
    ShotgunProjectiles,
    RPGExtraRadius,
	BiggerGunProjectiles,
	BiggerShotgunProjectiles,
	BiggerMinigunProjectiles,
	FasterGun,
	FasterShotgun,
	NoRPGSelfDamage,
	MiniRPG
};


struct UpgradeAction
{
    public Action<player> Action;
    public string Title;
    public int Limit;
    public string Icon;

    /// <summary>
    /// Object initializers run after these defaults, so entries that omit Limit or Icon get 999 and
    /// the generic icon; without this constructor Limit would be 0.
    /// </summary>
    public UpgradeAction()
    {
        Limit = 999;
        Icon = "upgrade-generic.png";
        Action = null;
        Title = null;
    }
}

public partial class UpgradeTrigger : Node
{
    /// <summary>
    /// Static and keyed by type; _Ready assigns through the indexer, so a second run overwrites
    /// entries instead of throwing.
    /// </summary>
    private static Dictionary<UpgradeType, UpgradeAction> UpgradeActions = new();

    private static UpgradeTrigger Instance;

    public override void _Ready()
    {
        // Heals half of MaxHealth, clamped: MaxHealth 100 and Health 70 give min(120, 100) = 100.
        UpgradeActions[UpgradeType.Medikit] = new UpgradeAction()
        {
            Action = (player player) => player.Health = Math.Min(player.Health + player.MaxHealth / 2, player.MaxHealth),
            Title = "Medikit",
            Icon = "medikit.png"
        };
        // No Limit is set, so the 999 default applies; current Health rises along with the cap.
        UpgradeActions[UpgradeType.MaxHP] = new UpgradeAction()
        {
            Action = (player player) =>
            {
                player.MaxHealth += 10;
                player.Health += 10;
            },
            Title = "Max HP",
            Icon = "maxHP.png"
        };
        UpgradeActions[UpgradeType.MaxMS] = new UpgradeAction()
        {
            Action = (player player) => player.Speed *= 1.1f,
            Title = "Stamina",
            Icon = "maxMS.png"
        };
        UpgradeActions[UpgradeType.ShotgunProjectiles] = new UpgradeAction()
        {
            Action = (player player) => player.ExtraShotgunBullets += 1,
            Title = "Shotgun Projectiles",
            Icon = "ShotgunProjectiles.png",
            Limit = 2
        };
        UpgradeActions[UpgradeType.RPGExtraRadius] = new UpgradeAction()
        {
            Action = (player player) => player.RPGExplosionScale += 0.3f,
            Title = "Bigger Explosion",
            Icon = "ShotgunProjectiles.png",
            Limit = 2
        };
		UpgradeActions[UpgradeType.BiggerGunProjectiles] = new UpgradeAction()
		{
			Action = (player player) => player.GunProjectileScale += 0.5f,
			Title = "Bigger MG Projectiles",
			Icon = "BiggerGunProjectiles.png",
			Limit = 2
		};
		UpgradeActions[UpgradeType.BiggerShotgunProjectiles] = new UpgradeAction()
		{
			Action = (player player) => player.ShotgunProjectileScale += 1,
			Title = "Bigger Shotgun Projectiles",
			Icon = "BiggerShotgunProjectiles.png",
			Limit = 2
		};
		UpgradeActions[UpgradeType.BiggerMinigunProjectiles] = new UpgradeAction()
		{
			Action = (player player) => player.MinigunProjectileScale += 1,
			Title = "Bigger Minigun Projectiles",
			Icon = "BiggerMinigunProjectiles.png",
			Limit = 2
		};
		// Compounds per pick: at the limit of five the value is 0.8^5, about 0.33 of its start.
		UpgradeActions[UpgradeType.FasterGun] = new UpgradeAction()
		{
			Action = (player player) => player.GunAttackSpeed *= 0.8f,
			Title = "Faster MG",
			Icon = "FasterGun.png",
			Limit = 5
		};
		UpgradeActions[UpgradeType.FasterShotgun] = new UpgradeAction()
		{
			Action = (player player) => player.ShotgunAttackSpeed *= 0.8f,
			Title = "Faster Shotgun",
			Icon = "FasterGun.png",
			Limit = 5
		};
		UpgradeActions[UpgradeType.NoRPGSelfDamage] = new UpgradeAction()
		{
			Action = (player player) => player.RPGSelfDamage = false,
			Title = "Immunity to Own RPG Damage",
			Icon = "NoRPGSelfDamage.png",
			Limit = 1
		};
		// Two multipliers per pick: after two picks RPGAttackSpeed is 0.16 and RPGDamage 0.25 of
		// their start.
		UpgradeActions[UpgradeType.MiniRPG] = new UpgradeAction()
		{
			Action = (player player) =>
			{
                player.RPGAttackSpeed *= 0.4f;
                player.RPGDamage *= 0.5f;
            },
			Title = "Faster RPG",
			Icon = "FasterGun.png",
			Limit = 5
		};
		// Set after the table is filled; ApplyUpgrade reaches the scene tree through it.
		Instance = this;
    }

    public static void ApplyUpgrade(UpgradeType upgradeType, player player)
    {

        // Throws KeyNotFoundException if _Ready has not registered this type yet.
        var action = UpgradeActions[upgradeType];
        action.Action.Invoke(player);
        // Recorded for SpawnUpgrade's limit check.
        player.Upgrades.Add(upgradeType);
        // Needs the current scene to have a child named Hud of type HUD.
        Instance.GetTree().CurrentScene.GetNode<HUD>("Hud").PlayTitle(action.Title);
    }

    public static int GetLimit(UpgradeType upgradeType)
    {
        return UpgradeActions[upgradeType].Limit;
    }

    public static string GetIcon(UpgradeType upgradeType)
    {
        return UpgradeActions[upgradeType].Icon;
    }
}
