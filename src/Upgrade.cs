/*
 * Collectible that applies its exported UpgradeType to a player touching its child Area2D.
 */
using Godot;
using tallera.scenes.Upgrades;

public partial class Upgrade : Node2D
{
    private Area2D area;
    [Export]
    public UpgradeType UpgradeType;

    public override void _Ready()
    {
        area = GetNode<Area2D>("Area2D");
        area.BodyEntered += onBodyEntered;
      
    }
    public void onBodyEntered(Node body)
    {
        if (body is player p)
        {
            UpgradeTrigger.ApplyUpgrade(UpgradeType, p);
            // The upgrade is removed after one use; bodies other than a player are ignored.
            QueueFree();
        }
    } 
}
