using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Logging;
using HarmonyLib;

namespace Translations;

// The plug-in's words, read from its embedded `Translations.<Language>` files and handed to the
// game's localisation whenever the game sets up a language
public static class Lang
{
    private const string Fallback = "English";
    private static readonly Dictionary<string, string> words = new();
    private static readonly Dictionary<string, Dictionary<string, string>> files = new();
    private static Assembly source;
    private static ManualLogSource log;
    private static string plugin;

    // Changes whenever the words change, so texts drawn from them know to redraw
    public static int Version { get; private set; }

    public static void Install(Harmony harmony, Assembly assembly, string pluginName, ManualLogSource logger)
    {
        source = assembly; log = logger; plugin = pluginName;
        // English at once, so Get answers before the game sets up a language
        foreach (var (key, text) in Read(Fallback)) words[key] = text;
        harmony.Patch(AccessTools.Method(typeof(Localization), "SetupLanguage"),
            postfix: new HarmonyMethod(typeof(Lang), nameof(SetupLanguagePostfix)));
        // The game may have set up its language before the plug-in loaded
        var game = Localization.instance;
        if (Version == 0 && !string.IsNullOrEmpty(game.GetSelectedLanguage())) Apply(game, game.GetSelectedLanguage());
    }

    private static void SetupLanguagePostfix(Localization __instance, string language) => Apply(__instance, language);

    private static void Apply(Localization game, string language)
    {
        words.Clear();
        foreach (var (key, text) in Read(Fallback)) words[key] = text;
        // The language's own file, where the plug-in has one, over English; missing keys stay English
        if (language != Fallback) foreach (var (key, text) in Read(language)) words[key] = text;
        foreach (var (key, text) in words) game.AddWord(key, text);
        Version++;
        log?.LogDebug($"{plugin}: {words.Count} words for {language}");
    }

    public static string Token(string key) => "$" + key;

    // Bare keys and tokens alike; a key with no words of ours goes to the game, which keeps it as is
    public static string Get(string key)
    {
        var bare = key.StartsWith('$') ? key[1..] : key;
        return words.TryGetValue(bare, out var text) ? text : Localization.instance.Localize(Token(bare));
    }

    public static string Format(string key, params object[] args)
    {
        var text = Get(key);
        try { return string.Format(CultureInfo.InvariantCulture, text, args); }
        catch (FormatException) { return text; }
    }

    // `key: words` lines; `#` starts a comment line and `\n` in the words is a line break
    private static Dictionary<string, string> Read(string language)
    {
        if (files.TryGetValue(language, out var known)) return known;
        var read = new Dictionary<string, string>();
        using var stream = source?.GetManifestResourceStream("Translations." + language);
        if (stream != null)
        {
            using var reader = new StreamReader(stream);
            while (reader.ReadLine() is { } line)
            {
                int colon = line.IndexOf(':');
                if (line.TrimStart().StartsWith('#') || colon < 0) continue;
                read[line[..colon].Trim()] = line[(colon + 1)..].Trim().Replace("\\n", "\n");
            }
        }
        else if (language == Fallback) log?.LogError($"{plugin}: no embedded Translations.{Fallback}");
        return files[language] = read;
    }
}
