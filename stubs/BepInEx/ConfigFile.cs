// Stand-in for the BepInEx mod loader: settings bound to a plain BepInEx-style .cfg file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration;

public sealed class ConfigDefinition(string section, string key) : IEquatable<ConfigDefinition>
{
    public string Section { get; } = section;
    public string Key { get; } = key;
    public bool Equals(ConfigDefinition other) => other != null && Section == other.Section && Key == other.Key;
    public override bool Equals(object obj) => Equals(obj as ConfigDefinition);
    public override int GetHashCode() => HashCode.Combine(Section, Key);
    public override string ToString() => Section + "." + Key;
}

public class ConfigDescription(string description)
{
    public string Description { get; } = description ?? "";
}

public abstract class ConfigEntryBase(ConfigFile file, ConfigDefinition definition, Type type, object defaultValue, ConfigDescription description)
{
    public ConfigFile ConfigFile { get; } = file;
    public ConfigDefinition Definition { get; } = definition;
    public ConfigDescription Description { get; } = description;
    public Type SettingType { get; } = type;
    public object DefaultValue { get; } = defaultValue;
    public abstract object BoxedValue { get; set; }

    public string GetSerializedValue() => Convert(BoxedValue);
    /// <summary>
    /// Throws when the text cannot be read as the entry's type. BepInEx instead logs a warning and
    /// keeps the old value, so the callers here catch those exceptions themselves.
    /// </summary>
    public void SetSerializedValue(string text) => BoxedValue = Parse(text, SettingType);

    internal static string Convert(object value) => value switch
    {
        bool b => b ? "true" : "false",
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value?.ToString() ?? ""
    };

    /// <summary>
    /// Reads any type that Convert.ChangeType handles. BepInEx reads only the types its own
    /// converters know.
    /// </summary>
    internal static object Parse(string text, Type type) =>
        type.IsEnum ? Enum.Parse(type, text, true)
        : type == typeof(string) ? text
        : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
}

public sealed class ConfigEntry<T> : ConfigEntryBase
{
    private T value;

    internal ConfigEntry(ConfigFile file, ConfigDefinition definition, T defaultValue, ConfigDescription description)
        : base(file, definition, typeof(T), defaultValue, description) => value = defaultValue;

    public event EventHandler SettingChanged;

    public T Value
    {
        get => value;
        set
        {
            if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
            this.value = value;
            SettingChanged?.Invoke(this, EventArgs.Empty);
            ConfigFile.OnSettingChanged();
        }
    }

    public override object BoxedValue { get => Value; set => Value = (T)value; }
}

/// <summary>
/// Has no SettingChanged or ConfigReloaded event, unlike BepInEx's ConfigFile, so only each entry's
/// own SettingChanged reports a change.
/// </summary>
public class ConfigFile
{
    private readonly Dictionary<ConfigDefinition, ConfigEntryBase> entries = new();
    // Values read from the file for keys nothing has bound (yet); kept so a save does not drop them
    private readonly Dictionary<ConfigDefinition, string> orphans = new();
    private readonly BepInPlugin owner;
    private bool reloading;

    public string ConfigFilePath { get; }
    public bool SaveOnConfigSet { get; set; } = true;

    public ConfigFile(string configPath, bool saveOnInit, BepInPlugin ownerMetadata = null)
    {
        ConfigFilePath = Path.GetFullPath(configPath);
        owner = ownerMetadata;
        if (File.Exists(ConfigFilePath)) Reload();
        else if (saveOnInit) Save();
    }

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
        Bind(new ConfigDefinition(section, key), defaultValue, new ConfigDescription(description));

    public ConfigEntry<T> Bind<T>(ConfigDefinition definition, T defaultValue, ConfigDescription description = null)
    {
        if (entries.TryGetValue(definition, out var old)) return (ConfigEntry<T>)old;
        var entry = new ConfigEntry<T>(this, definition, defaultValue, description ?? new ConfigDescription(""));
        entries[definition] = entry;
        // A value saved earlier wins over the default; set before anyone can listen, so nothing fires
        if (orphans.Remove(definition, out var saved)) { reloading = true; TrySet(entry, saved); reloading = false; }
        Save();
        return entry;
    }

    // Re-reads the file: bound entries take its values (raising SettingChanged where they differ)
    public void Reload()
    {
        reloading = true;
        try
        {
            string section = "";
            foreach (var raw in File.ReadAllLines(ConfigFilePath))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith('#')) continue;
                if (line.StartsWith('[') && line.EndsWith(']')) { section = line[1..^1].Trim(); continue; }
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                var def = new ConfigDefinition(section, line[..eq].Trim());
                var text = line[(eq + 1)..].Trim();
                if (entries.TryGetValue(def, out var entry)) TrySet(entry, text);
                else orphans[def] = text;
            }
        }
        finally { reloading = false; }
    }

    public void Save()
    {
        var text = new StringBuilder();
        if (owner != null)
            text.Append($"## Settings file was created by plugin {owner.Name} v{owner.Version}\n## Plugin GUID: {owner.GUID}\n\n");
        var all = entries.Keys.Select(d => (d, entries[d].GetSerializedValue(), (ConfigEntryBase)entries[d]))
            .Concat(orphans.Select(o => (o.Key, o.Value, (ConfigEntryBase)null)));
        foreach (var section in all.GroupBy(e => e.Item1.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
        {
            text.Append($"[{section.Key}]\n\n");
            foreach (var (def, value, entry) in section.OrderBy(e => e.Item1.Key, StringComparer.Ordinal))
            {
                if (entry != null)
                {
                    foreach (var line in entry.Description.Description.Split('\n').Where(l => l.Length > 0))
                        text.Append("## ").Append(line).Append('\n');
                    text.Append($"# Setting type: {entry.SettingType.Name}\n# Default value: {ConfigEntryBase.Convert(entry.DefaultValue)}\n");
                }
                text.Append($"{def.Key} = {value}\n\n");
            }
        }
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath)!);
        File.WriteAllText(ConfigFilePath, text.ToString());
    }

    internal void OnSettingChanged()
    {
        if (SaveOnConfigSet && !reloading) Save();
    }

    // A value the entry's type cannot read is left at the entry's current value
    private static void TrySet(ConfigEntryBase entry, string text)
    {
        try { entry.SetSerializedValue(text); }
        catch (Exception e) when (e is FormatException or InvalidCastException or ArgumentException or OverflowException) { }
    }
}
