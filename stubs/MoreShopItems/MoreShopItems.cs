// Stand-in for the MoreShopItems mod: the custom item shelf, the shelf spawning that GlasVitrineRegal hooks, and its spawner.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace MoreShopItems
{
    public static class Plugin
    {
        public static GameObject CustomItemShelf;
    }

    public static class ShopManagerPatch
    {
        // Run when the shop is built; kept a real call so that a Harmony postfix runs after it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SpawnShelf()
        {
        }
    }

    public static class ShelfSpawner
    {
        // The master client's network spawn of the custom shelf.
        public static GameObject Spawn(Vector3 position, Quaternion rotation, Transform parent, string name) =>
            Object.Instantiate(Plugin.CustomItemShelf, position, rotation, parent);

        public static void SetParent(Transform parent, GameObject shelf) => shelf.transform.parent = parent;
    }
}
