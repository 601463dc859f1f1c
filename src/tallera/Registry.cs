/*
 * Loads weapon scenes, weapon icon textures and enemy scenes from resource paths into static
 * lookup tables keyed by name when the node enters the tree, so they can be read anywhere without
 * a reference to this node.
 */
using Godot;
using System.Collections.Generic;

namespace tallera;

public partial class Registry : Node
{
    /// <summary>
    /// Guns and GunIcons are filled with the same four keys, so a name that finds a gun scene also
    /// finds its icon.
    /// </summary>
    public static Dictionary<string, PackedScene> Guns = new();
    public static Dictionary<string, Texture2D> GunIcons = new();

	public static Dictionary<string, PackedScene> Enemies = new();

	public static Dictionary<string, string> Scenes = new Dictionary<string, string>();




    /// <summary>
    /// Dictionary.Add throws on an existing key and these tables are static, so this must run only
    /// once per process; a second Registry entering the tree would throw on its first Add.
    /// </summary>
    public override void _Ready()
    {
        Guns.Add("Shotgun", GD.Load<PackedScene>("res://scenes/weapons/Shotgun.tscn"));
        GunIcons.Add("Shotgun", GD.Load<Texture2D>("res://assets/shotgun-item.png"));
        GunIcons.Add("Gun", GD.Load<Texture2D>("res://assets/ak47-item.png"));
        Guns.Add("Gun", GD.Load<PackedScene>("res://scenes/weapons/gun.tscn"));
        Guns.Add("RPG", GD.Load<PackedScene>("res://scenes/weapons/RPGLauncher.tscn"));
        GunIcons.Add("RPG", GD.Load<Texture2D>("res://assets/rpg-item.png"));
        Guns.Add("Minigun", GD.Load<PackedScene>("res://scenes/weapons/Minigun.tscn"));
        GunIcons.Add("Minigun", GD.Load<Texture2D>("res://assets/minigun-item.png"));

        // Lookups must match these keys exactly, case included, because the dictionaries use the
        // default string comparer.
        Enemies.Add("Orange", GD.Load<PackedScene>("res://scenes/enemies/Orange.tscn"));
		Enemies.Add("Pepper", GD.Load<PackedScene>("res://scenes/enemies/Pepper.tscn"));
		Enemies.Add("Eggplant", GD.Load<PackedScene>("res://scenes/enemies/Eggplant.tscn"));
		Enemies.Add("Pomegrenate", GD.Load<PackedScene>("res://scenes/enemies/Pomegrenate.tscn"));
		Enemies.Add("Avocado", GD.Load<PackedScene>("res://scenes/enemies/Avocado.tscn"));
		Enemies.Add("Lettuce", GD.Load<PackedScene>("res://scenes/enemies/Lettuce.tscn"));
	}

}
