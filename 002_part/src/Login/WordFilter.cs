using System.Collections.Generic;

/// <summary>Masks the words that names may not hold.</summary>
public static class WordFilter
{
    public static readonly List<string> Words = new List<string>();

    /// <summary>Each listed word found in the text is replaced by the replacement, once per character.</summary>
    public static bool filter(string text, out string result, int level, bool skipSpace, bool whole, string replacement)
    {
        result = text ?? "";
        foreach (string word in Words)
        {
            if (word.Length == 0) continue;
            var mask = new System.Text.StringBuilder();
            for (int i = 0; i < word.Length; i++) mask.Append(replacement);
            result = result.Replace(word, mask.ToString());
        }
        return result != text;
    }
}

/// <summary>The portraits offered when creating a character.</summary>
public static class CharacterAndRidePetsPortraitData
{
    /// <summary>The base id of each portrait; a character's animations sit at fixed offsets from it.</summary>
    public static readonly uint[] MinCharacterImage = BuildPortraits();

    private static uint[] BuildPortraits()
    {
        var ids = new uint[28];
        for (int i = 0; i < ids.Length; i++) ids[i] = (uint)(100000 + i * 24);
        return ids;
    }
}
