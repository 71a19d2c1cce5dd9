/*
 * Finds the already loaded MoreShopItems assembly, resolves its shelf field and spawner methods by
 * reflection, and caches them in static fields that VitrinePostfix reads. It then attaches a
 * Harmony postfix from VitrinePostfix to ShopManagerPatch.SpawnShelf. If a required type, the
 * CustomItemShelf field or SpawnShelf is missing, it logs an error and returns before patching, so
 * the postfix is never installed. The spawner type and its Spawn and SetParent methods are
 * optional and may stay null, and the postfix checks each before use.
 */
using System;
using System.Reflection;
using UnityEngine;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;

namespace GlasVitrineRegal
{
    /// <summary>
    /// BepInEx entry point that hooks the shelf spawning of MoreShopItems.
    /// </summary>
    [BepInPlugin(GUID, NAME, VERSION)]
    [BepInDependency("Jettcodey.MoreShopItems", (BepInDependency.DependencyFlags)0)]
    public class Plugin : BaseUnityPlugin
    {
        #region Fields

        /// <summary>
        /// Also used as the Harmony instance id when patching.
        /// </summary>
        public const string GUID = "qualarex.GlasVitrineRegal";
        public const string NAME = "GlasVitrineRegal";
        public const string VERSION = "1.0.0";

        internal static ManualLogSource Log;

        internal static FieldInfo CustomItemShelfField;
        internal static MethodInfo SpawnMethod;
        internal static MethodInfo SetParentMethod;
        internal static Type ShopManagerPatchType;

        /// <summary>
        /// Each entry is looked up by exact object name with GameObject.Find, and each one is a
        /// vitrine to replace.
        /// </summary>
        internal static readonly string[] TargetNames = new string[] { "Drink Shelves (Weird)" };

        #endregion

        #region Unity Lifecycle

        private void Awake()
        {
            Log = Logger;
            Log.LogInfo("GlasVitrineRegal 1.0.0 starting...");

            Assembly moreShopItems = null;
            // Only assemblies already loaded into the domain are scanned, and the first one whose
            // simple name matches is used.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name == "MoreShopItems")
                {
                    moreShopItems = assembly;
                    break;
                }
            }

            if (moreShopItems == null)
            {
                Log.LogError("MoreShopItems assembly not loaded - aborting.");
                return;
            }

            Type pluginType = moreShopItems.GetType("MoreShopItems.Plugin");
            ShopManagerPatchType = moreShopItems.GetType("MoreShopItems.ShopManagerPatch");
            // Tries the namespaced name first and then the global one. A null result here does not
            // abort. It only leaves the spawner methods unresolved.
            Type spawnerType = moreShopItems.GetType("MoreShopItems.ShelfSpawner") ?? moreShopItems.GetType("ShelfSpawner");

            if (pluginType == null || ShopManagerPatchType == null)
            {
                Log.LogError("Required MoreShopItems types not found - aborting.");
                return;
            }

            // Looked up as static, whether public or not, because it is read later with a null
            // target.
            CustomItemShelfField = pluginType.GetField("CustomItemShelf",
                BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (CustomItemShelfField == null)
            {
                Log.LogError("MoreShopItems.Plugin.CustomItemShelf field not found.");
                return;
            }

            if (spawnerType != null)
            {
                SpawnMethod = spawnerType.GetMethod("Spawn",
                    BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                SetParentMethod = spawnerType.GetMethod("SetParent",
                    BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            }

            // The postfix uses Instantiate only in single player. In multiplayer, a null Spawn
            // leaves the master client with no shelf, so its vitrine stays visible.
            if (SpawnMethod == null)
                Log.LogWarning("ShelfSpawner.Spawn not found - using fallback Instantiate.");

            // Instance and static members are both accepted. The postfix takes no parameters, so
            // it can attach to either kind.
            MethodInfo spawnShelf = ShopManagerPatchType.GetMethod("SpawnShelf",
                BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (spawnShelf == null)
            {
                Log.LogError("ShopManagerPatch.SpawnShelf not found - aborting.");
                return;
            }

            Harmony harmony = new Harmony(GUID);
            MethodInfo postfix = typeof(VitrinePostfix).GetMethod("AfterSpawnShelf",
                BindingFlags.Static | BindingFlags.Public);
            // Attaches a postfix only, so it runs after each completed SpawnShelf call.
            harmony.Patch(spawnShelf, null, new HarmonyMethod(postfix));
            Log.LogInfo("Hooked MoreShopItems.ShopManagerPatch.SpawnShelf - vitrines will be replaced.");
        }

        #endregion

        #region Public Query Methods

        /// <summary>
        /// Reads the field at each call, so the postfix sees the prefab as set when the shop is
        /// built. Returns null if the field was never resolved or holds something other than a
        /// GameObject.
        /// </summary>
        internal static GameObject GetCustomItemShelf()
        {
            if (CustomItemShelfField == null)
                return null;

            return CustomItemShelfField.GetValue(null) as GameObject;
        }

        #endregion
    }
}
