/*
 * A Harmony postfix that runs after each shop shelf spawn. Outside the shop level it does nothing.
 * Inside, it finds each target vitrine by name and puts the custom shelf at the same position,
 * rotation and parent. Single player instantiates the shelf locally, and the multiplayer master
 * client goes through the spawner. Other clients only hide the vitrine. Any exception is logged
 * instead of escaping into the patched method.
 */
using System;
using UnityEngine;

namespace GlasVitrineRegal
{
    /// <summary>
    /// Replaces the glass vitrines in the shop with the MoreShopItems custom shelf.
    /// </summary>
    public static class VitrinePostfix
    {
        public static void AfterSpawnShelf()
        {
            try
            {
                // Uses `is null`, which skips Unity's overloaded equality and tests only for a
                // true C# null.
                if (RunManager.instance is null || RunManager.instance.levelCurrent is null)
                    return;

                if (!SemiFunc.IsLevelShop(RunManager.instance.levelCurrent))
                    return;

                GameObject shelfPrefab = Plugin.GetCustomItemShelf();
                if (shelfPrefab == null)
                {
                    Plugin.Log.LogWarning("CustomItemShelf prefab is null - skipping.");
                    return;
                }

                int replaced = 0;
                foreach (string targetName in Plugin.TargetNames)
                {
                    // GameObject.Find returns only active objects. A vitrine hidden by an earlier
                    // run is therefore not found again, and a repeated SpawnShelf call does not
                    // stack shelves.
                    GameObject vitrine = GameObject.Find(targetName);
                    if (vitrine == null)
                        continue;
                    if (!vitrine.activeSelf)
                        continue;

                    // Captured before the vitrine is hidden, so the shelf takes its exact place
                    // and parent.
                    Vector3 position = vitrine.transform.position;
                    Quaternion rotation = vitrine.transform.rotation;
                    Transform parent = vitrine.transform.parent;
                    GameObject shelf = null;

                    if (SemiFunc.IsMultiplayer())
                    {
                        // Non-master clients create no shelf themselves, yet still hide the
                        // vitrine and count it as replaced.
                        if (!SemiFunc.IsMasterClient())
                        {
                            vitrine.SetActive(false);
                            replaced++;
                            continue;
                        }

                        if (Plugin.SpawnMethod != null)
                            shelf = Plugin.SpawnMethod.Invoke(null, new object[] { position, rotation, parent, targetName }) as GameObject;
                    }
                    else
                    {
                        shelf = UnityEngine.Object.Instantiate(shelfPrefab, position, rotation, parent);
                    }

                    // Applies the parent again through the spawner. A failure here is swallowed,
                    // so the shelf is kept and the vitrine is still hidden.
                    if (shelf != null && Plugin.SetParentMethod != null)
                    {
                        try
                        {
                            Plugin.SetParentMethod.Invoke(null, new object[] { parent, shelf });
                        }
                        catch { }
                    }

                    // Without a shelf, the vitrine stays visible and is not counted.
                    if (shelf == null)
                        continue;

                    vitrine.SetActive(false);
                    replaced++;
                    Plugin.Log.LogInfo("Replaced vitrine '" + targetName + "' with custom shelf.");
                }

                if (replaced > 0)
                    Plugin.Log.LogInfo("GlasVitrineRegal: replaced " + replaced + " vitrine(s).");
            }
            catch (Exception ex)
            {
                // Concatenating the exception logs its full text, including the stack trace.
                Plugin.Log.LogError("GlasVitrineRegal postfix failed: " + ex);
            }
        }
    }
}
