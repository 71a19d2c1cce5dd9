// The host's part. BepInEx: MoreShopItems is loaded first, then the plugin, whose Awake Unity calls.
// The game: the shop is built with a vitrine in it, and MoreShopItems spawns its shelves.
using System;
using System.Reflection;
using UnityEngine;

// Awake searches only the assemblies already loaded, so without this load it logs an error and
// installs no hook.
Assembly.Load("MoreShopItems");
typeof(GlasVitrineRegal.Plugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new GlasVitrineRegal.Plugin(), null);

Level shop = new Level();
RunManager.instance = new RunManager { levelCurrent = shop, levelShop = shop };
GameObject vitrine = new GameObject("Drink Shelves (Weird)");
vitrine.transform.position = new Vector3(4, 0, -2);
vitrine.transform.rotation = new Quaternion(0, 0.7071f, 0, 0.7071f);
vitrine.transform.parent = new GameObject("Shop Shelves").transform;
MoreShopItems.Plugin.CustomItemShelf = new GameObject("Custom Item Shelf");
MoreShopItems.ShopManagerPatch.SpawnShelf();

// This is null when no copy was spawned, and then the shelf line below throws.
GameObject shelf = GameObject.Find("Custom Item Shelf(Clone)");
Console.WriteLine("Vitrine active: " + vitrine.activeSelf);
Console.WriteLine("Shelf: " + shelf.name + " at " + shelf.transform.position + " under " + shelf.transform.parent.name);
