// Stand-in for the game: its localisation, the words that `$key` tokens in names and texts show.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

public partial class Localization
{
    private static Localization m_instance;
    private static readonly Regex s_token = new(@"\$([A-Za-z0-9_]+)");
    private readonly Dictionary<string, string> m_words = new();
    private string m_language = "";

    public static Localization instance => m_instance ??= new Localization();

    public string GetSelectedLanguage() => m_language;

    public void SetLanguage(string language) => SetupLanguage(language);

    // The game has no words of its own here: setting up a language starts from an empty table
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetupLanguage(string language)
    {
        m_language = language;
        m_words.Clear();
    }

    public void AddWord(string key, string words) => m_words[key] = words;

    // Each known `$key` becomes its words; unknown tokens stay as they are
    public string Localize(string text) =>
        string.IsNullOrEmpty(text) ? text : s_token.Replace(text, m => m_words.TryGetValue(m.Groups[1].Value, out var w) ? w : m.Value);
}
