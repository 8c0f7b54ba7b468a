/*
 * Rewrites the client's customConfig.txt under moli_Data so it holds exactly one cdnUrl entry,
 * pointing at Cdn, and keeps every other line in order. Before the first change it saves a
 * one-time backup of the old file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal static class ProductionRoute
{
    internal const string Cdn = "https://cdn37.cdn-host.example/windows_test/";

    internal static void Prepare(string clientRoot)
    {
        string root = Path.GetFullPath(clientRoot);
        string dataDir = Path.Combine(root, "moli_Data");
        Directory.CreateDirectory(dataDir);
        string path = Path.Combine(dataDir, "customConfig.txt");
        // A missing file counts as empty. A leading BOM is dropped here, and the rewritten file is
        // saved without one.
        byte[] original = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        string content = Encoding.UTF8.GetString(original).TrimStart('\uFEFF');
        var lines = new List<string>();
        using (var reader = new StringReader(content))
        {
            // Every existing cdnUrl| line is removed, even an indented one, so the new entry is
            // the only one and always comes last.
            for (string line; (line = reader.ReadLine()) != null; )
                if (!line.Trim().StartsWith("cdnUrl|", StringComparison.Ordinal)) lines.Add(line);
        }
        lines.Add("cdnUrl|" + Cdn);
        byte[] next = new UTF8Encoding(false).GetBytes(string.Join("\n", lines.ToArray()) + "\n");
        // If the bytes are unchanged, nothing is written, so repeat runs leave both the file and
        // the backup alone.
        if (Convert.ToBase64String(original) == Convert.ToBase64String(next)) return;
        string backup = Path.Combine(dataDir, "customConfig.before-senjing-testforce.txt");
        // The backup is made only once, so later runs never replace the first saved copy.
        if (File.Exists(path) && !File.Exists(backup)) File.Copy(path, backup);
        File.WriteAllBytes(path, next);
    }
}
