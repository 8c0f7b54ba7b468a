using System;
using System.IO;
using System.Linq;
using System.Reflection;

/// <summary>The client's own settings: the system config kept in an ini file, and the run's switches.</summary>
public static class GameConfig
{
    /// <summary>Set by a logout so that the disconnect it causes starts no automatic reconnect; cleared by the next connection.</summary>
    public static bool ignoreAutoReconnect;
    public static SystemConfig systemConfig = new SystemConfig();

    /// <summary>Loads the ini at file (defaults where it or a key is missing); WriteInINIFile saves there.</summary>
    public static void LoadSystemConfig(string file)
    {
        systemConfig = new SystemConfig { m_File = file };
        if (!File.Exists(file)) return;
        foreach (string line in File.ReadAllLines(file))
        {
            string[] kv = line.Split('=');
            FieldInfo field = kv.Length == 2 ? typeof(SystemConfig).GetField(kv[0].Trim()) : null;
            if (field != null) field.SetValue(systemConfig, Convert.ChangeType(kv[1].Trim(), field.FieldType));
        }
    }
}

/// <summary>Volumes (0..10 steps), brightness, notch offsets, name display mode and the on/off switches.</summary>
public class SystemConfig
{
    public int SEVolume = 10;
    public int BGMVolume = 10;
    public int brightness = 5;
    public int specialScreenLeft;
    public int specialScreenRight;
    public int displayNameSwitch = 1;
    public bool autoReconnect = true;
    public bool partySwitch = true;
    public bool pkSwitch = true;
    public bool nameCardSwitch = true;
    public bool tradeSwitch = true;
    public bool audioSwitch = true;
    public bool effectSwitch = true;

    internal string m_File;

    public void WriteInINIFile()
    {
        if (m_File == null) return;
        var lines = GetType().GetFields().Select(f => f.Name + "=" + f.GetValue(this));
        File.WriteAllLines(m_File, new[] { "[System]" }.Concat(lines));
    }
}
