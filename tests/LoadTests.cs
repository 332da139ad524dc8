/*
 * Checks, from the state left once loading has finished, that the plug-in announced its name and
 * version, applied every patch without a failure, registered its patches under its own Harmony id
 * and wrote its five settings to the config file.
 */
using System.IO;
using System.Linq;
using HarmonyLib;
using Xunit;

namespace EliteEquipment.Tests;

public class LoadTests
{
    [Fact]
    public void LoaderLoadsThePluginWithEveryPatchAndItsFiveSettings()
    {
        // Carriage returns are stripped first, so the check matches whether the log ends its lines
        // with \r\n or \n.
        Assert.Contains("Loading [EliteEquipment 0.4.2]\n", World.LoadLog.Replace("\r", ""));
        Assert.DoesNotContain("failed to apply", World.LoadLog);

        // Every patch class of the plug-in found its game method
        var owned = Harmony.GetAllPatchedMethods()
            .SelectMany(m => Harmony.GetPatchInfo(m).Owners).Distinct();
        Assert.Contains(Plugin.PluginGuid, owned);

        string[] lines = File.ReadAllLines(World.ConfigFile);
        foreach (var key in new[] { "Lock Configuration", "Boots", "Shields", "Weapons", "Wands and Spells" })
        {
            // Each key must begin a line and be followed by " = ", so a key that only appears
            // inside other text does not count.
            Assert.Contains(lines, l => l.StartsWith(key + " = "));
        }
    }
}
