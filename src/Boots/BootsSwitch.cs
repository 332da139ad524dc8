using System.Linq;
using EliteEquipment.Core;
using HarmonyLib;

namespace EliteEquipment.Boots;

public static class BootsSwitch
{
    private static bool followsCasters;

    public static void Changed()
    {
        // Uses the live database; with none, only the trousers' look switches
        Apply(ObjectDB.instance);
    }

    private static void Apply(ObjectDB db)
    {
        Follow();

        if (db != null)
        {
            foreach (var set in BootSets.All)
            {
                Install(db, set);
            }
        }

        Look(BootsSettings.On);
    }

    /// <summary>
    /// The trousers' recipe follows the casters' switch, so the boots' recipe is put in again
    /// after it. Bound here, as the casters' setting is bound after this module starts
    /// </summary>
    private static void Follow()
    {
        if (followsCasters || Casters.CastersSettings.Enabled == null)
        {
            return;
        }

        followsCasters = true;
        Casters.CastersSettings.Enabled.SettingChanged += (_, _) =>
            PatchGuard.Guard.Run("boots switch", Changed);
    }

    private static void Install(ObjectDB db, BootSet set)
    {
        // Boots whose trousers have no recipe in this database get none
        var beside = set.Item != null ? RecipeBeside.Find(db, set.Trousers) : null;

        if (beside == null)
        {
            return;
        }

        if (set.Recipe == null)
        {
            set.Recipe = RecipeBeside.Create(set.Item!);
        }

        // The trousers' own parts; Install adds the upgrader ones of the recipe beside itself.
        // Off, or beside a disabled trousers' recipe, the boots stay listed but uncraftable
        RecipePart[] parts = (beside.m_resources ?? [])
            .Where(r => r != null && r.m_resItem != null && !r.m_upgraderResource)
            .Select(r => new RecipePart(r.m_resItem.name, r.m_amount, r.m_amountPerLevel))
            .ToArray();
        RecipeBeside.Install(db, set.Recipe, beside, parts, BootsSettings.On);
    }

    // The trousers' split icon and legs textures while on, their own while off, on every copy
    private static void Look(bool on)
    {
        // Only built pairs have read the trousers' own look
        foreach (var set in BootSets.All.Where(set => set.Item != null))
        {
            var icons    = on && set.SplitIcon != null ? [set.SplitIcon] : set.OwnIcons;
            var material = on && set.SplitMaterial != null ? set.SplitMaterial : set.OwnMaterial;

            ItemCopies.Copies.Apply([set.Trousers], (_, shared) =>
            {
                shared.m_icons         = icons;
                shared.m_armorMaterial = material;
            });
        }
    }

    [HarmonyPatch(typeof(ObjectDB), "Awake")]
    private static class AwakePatch
    {
        /// <summary>
        /// After the casters' high-priority postfix has put the trousers' recipe in
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPriority(Priority.Low)]
        private static void Postfix(ObjectDB __instance) => Apply(__instance);
    }

    [HarmonyPatch(typeof(ObjectDB), "CopyOtherDB")]
    private static class CopyPatch
    {
        /// <summary>
        /// A copied database loses the added recipes, so they are put in again after the copy
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPriority(Priority.Low)]
        private static void Postfix(ObjectDB __instance) => Apply(__instance);
    }
}
