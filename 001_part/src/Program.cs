/*
 * Runs an update in three steps. It sets the destination's CDN entry, then runs the packaged
 * client with --migrate-only and waits for it to succeed. It then starts SenjingUpdateCore.exe
 * with the three original arguments and exits without waiting for it. Any failure shows an error
 * box and returns 1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

internal static class SenjingUpdateBridge
{
    private static string Quote(string value)
    {
        // A value containing a double quote is rejected. Trailing backslashes are stripped so that
        // C:\game\ becomes "C:\game" rather than ending in \", which would escape the closing
        // quote.
        if (value.IndexOf('"') >= 0) throw new ArgumentException("Invalid update argument");
        return "\"" + value.TrimEnd('\\') + "\"";
    }
    [STAThread]
    private static int Main(string[] args)
    {
        try
        {
            if (args.Length != 3) throw new ArgumentException("Expected source, destination and executable");
            string source = Path.GetFullPath(args[0]);
            // This runs before the package check, so the config is rewritten even when the package
            // then proves incomplete.
            ProductionRoute.Prepare(args[1]);
            string client = Path.Combine(source, "魔力森境.exe");
            string core = Path.Combine(source, "moli_Data", "SenjingUpdateCore.exe");
            if (!File.Exists(client) || !File.Exists(core))
                throw new FileNotFoundException("Incomplete Senjing update package");
            using (Process migration = Process.Start(
                new ProcessStartInfo(client, "--migrate-only")
                {
                    WorkingDirectory = source,
                    UseShellExecute = false
                }))
            {
                migration.WaitForExit();
                if (migration.ExitCode != 0)
                    throw new Exception("Account preference migration failed");
            }
            // The raw arguments are passed, not the resolved paths. Relative paths still resolve
            // the same way because the core runs in this process's current directory.
            Process.Start(new ProcessStartInfo(core,
                Quote(args[0]) + " " + Quote(args[1]) + " " + Quote(args[2]))
                {
                    WorkingDirectory = Environment.CurrentDirectory,
                    UseShellExecute = false
                });
            // Success only means the core was started; its own result is never checked.
            return 0;
        }
        catch (Exception ex)
        {
            MessageBox.Show("更新未完成：" + ex.Message, "魔力森境", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return 1;
        }
    }
}
