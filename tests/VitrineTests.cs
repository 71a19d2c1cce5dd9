/*
 * Tests, through reflection and against the stub host, how the plugin hooks MoreShopItems' shelf
 * spawning. The static fields initialize in order: Awake runs once before MoreShopItems is loaded,
 * then the assembly loads, then a check records whether SpawnShelf is already patched, then Awake
 * runs again. Each test builds a shop through BuildShop, which sets the stubs' shared static state
 * and invokes SpawnShelf while capturing console output. The stub scene, RunManager.instance, the
 * SemiFunc flags and the console writer are all global, so the tests run one at a time.
 */
using System;
using System.IO;
using System.Reflection;
using GlasVitrineRegal;
using HarmonyLib;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// MoreShopItems is reached by reflection only, so that it loads here, between the two Awakes.
public class VitrineTests
{
    /// <summary>
    /// Field initializers run top to bottom, so this Awake happens before the Assembly.Load below.
    /// </summary>
    private static readonly string AwakeWithoutMoreShopItems = Awake();
    private static readonly Assembly MoreShopItems = Assembly.Load("MoreShopItems");
    private static readonly MethodInfo SpawnShelf = MoreShopItems.GetType("MoreShopItems.ShopManagerPatch").GetMethod("SpawnShelf");
    /// <summary>
    /// Read before the second Awake, so any patch found here would have come from the first one.
    /// </summary>
    private static readonly bool HookedBeforeLoad = Harmony.GetPatchInfo(SpawnShelf) != null;
    private static readonly string AwakeWithMoreShopItems = Awake();
    private static int shelves;

    private static string Awake() =>
        Logged(() => typeof(Plugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new Plugin(), null));

    private static string Logged(Action run)
    {
        // Replaces the console writer with a fresh StringWriter, so the returned text holds only
        // what run printed.
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        run();
        return log.ToString();
    }

    private static (GameObject vitrine, GameObject shelf, string log) BuildShop(bool inShop, bool withPrefab, bool multiplayer = false, bool masterClient = false)
    {
        // The stub scene keeps every object and Find returns the first active match, so an earlier
        // test's vitrine is hidden to let Find reach the new one.
        GameObject.Find("Drink Shelves (Weird)")?.SetActive(false);
        Level level = new Level();
        // inShop decides whether IsLevelShop sees the current level as the shop level.
        RunManager.instance = new RunManager { levelCurrent = level, levelShop = inShop ? level : new Level() };
        SemiFunc.multiplayer = multiplayer;
        SemiFunc.masterClient = masterClient;
        GameObject vitrine = new GameObject("Drink Shelves (Weird)");
        vitrine.transform.position = new Vector3(1, 2, 3);
        vitrine.transform.rotation = new Quaternion(0, 1, 0, 0);
        vitrine.transform.parent = new GameObject("Shop").transform;
        // The counter makes each prefab name unique: the second call, for example, looks for Shelf
        // 2(Clone), so Find cannot return a clone from an earlier test.
        string prefabName = "Shelf " + ++shelves;
        MoreShopItems.GetType("MoreShopItems.Plugin").GetField("CustomItemShelf").SetValue(null, withPrefab ? new GameObject(prefabName) : null);

        string log = Logged(() => SpawnShelf.Invoke(null, null));
        return (vitrine, GameObject.Find(prefabName + "(Clone)"), log);
    }

    [Fact]
    public void AwakeAbortsWithoutMoreShopItemsAndHooksSpawnShelfOnceLoaded()
    {
        Assert.Contains("MoreShopItems assembly not loaded - aborting.", AwakeWithoutMoreShopItems);
        Assert.False(HookedBeforeLoad);
        Assert.Contains("Hooked MoreShopItems.ShopManagerPatch.SpawnShelf", AwakeWithMoreShopItems);
        // Exactly one postfix carries the plugin's GUID.
        Assert.Single(Harmony.GetPatchInfo(SpawnShelf).Postfixes, patch => patch.owner == Plugin.GUID);
    }

    [Fact]
    public void SinglePlayerPlacesACopyOfTheShelfWhereTheVitrineStood()
    {
        (GameObject vitrine, GameObject shelf, _) = BuildShop(inShop: true, withPrefab: true);

        Assert.False(vitrine.activeSelf);
        Assert.Equal(vitrine.transform.position, shelf.transform.position);
        Assert.Equal(vitrine.transform.rotation, shelf.transform.rotation);
        Assert.Same(vitrine.transform.parent, shelf.transform.parent);
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void MultiplayerMasterSpawnsTheShelfAndOtherClientsOnlyHideTheVitrine(bool masterClient, bool spawnFound)
    {
        FieldInfo spawnMethod = typeof(Plugin).GetField("SpawnMethod", BindingFlags.Static | BindingFlags.NonPublic);
        object spawn = spawnMethod.GetValue(null);
        // Clears the static SpawnMethod for the spawnFound = false case, and the saved value is
        // put back right after BuildShop.
        spawnMethod.SetValue(null, spawnFound ? spawn : null);
        (GameObject vitrine, GameObject shelf, _) = BuildShop(inShop: true, withPrefab: true, multiplayer: true, masterClient: masterClient);
        spawnMethod.SetValue(null, spawn);

        // Master with spawn hides the vitrine and spawns a shelf; a non-master client hides it
        // without a shelf; master without spawn leaves it active and spawns nothing.
        Assert.Equal(masterClient && !spawnFound, vitrine.activeSelf);
        Assert.Equal(masterClient && spawnFound, shelf != null);
        if (shelf != null)
            Assert.Same(vitrine.transform.parent, shelf.transform.parent);
    }

    [Theory]
    [InlineData(false, true, "")]
    [InlineData(true, false, "CustomItemShelf prefab is null - skipping.")]
    public void VitrineStaysOutsideTheShopOrWithoutTheShelfPrefab(bool inShop, bool withPrefab, string warning)
    {
        (GameObject vitrine, GameObject shelf, string log) = BuildShop(inShop, withPrefab);

        Assert.True(vitrine.activeSelf);
        Assert.Null(shelf);
        // Any log contains the empty warning, so the out-of-shop case checks only the vitrine and
        // the shelf.
        Assert.Contains(warning, log);
    }
}
