/*
 * Runs the built bridge executable end to end under mono and xvfb-run, with MIGRATE_EXIT_CODE set
 * in its environment. Each test first copies stubs/UpdatePackage into a fresh package folder and
 * makes empty client and work folders. The tests tell which steps ran by looking for the package's
 * migrate.log, its moli_Data/core.log and the client's customConfig.txt. A good run migrates,
 * prepares the client config and starts the core with the same three arguments and working folder.
 * Every failure case instead exits with 1 and never starts the core.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

/// <summary>Runs the built bridge under Mono and Xvfb against a copy of stubs/UpdatePackage.</summary>
public class UpdateBridgeTests
{
    private const string ClientName = "\u9b54\u529b\u68ee\u5883.exe";

    // Runs the bridge; when an error dialog shows, presses Return on it so the bridge can exit.
    private const string Script =
        "mono \"$@\" & pid=$!\n" +
        "for i in $(seq 1 150); do kill -0 $pid 2>/dev/null || break; " +
        "w=$(xdotool search --onlyvisible --name . 2>/dev/null | head -1); [ -n \"$w\" ] && break; sleep 0.2; done\n" +
        "[ -n \"$w\" ] && { sleep 0.5; xdotool key --window \"$w\" Return 2>/dev/null; }\n" +
        "wait $pid\n";

    /// <summary>
    /// Values come from AssemblyMetadata attributes on the test assembly; First throws when the key
    /// is absent.
    /// </summary>
    private static string Meta(string key) => typeof(UpdateBridgeTests).Assembly
        .GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value;

    private static string NewDir(string name)
    {
        string dir = Path.Combine(Path.GetTempPath(), name + "-" + Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        return dir;
    }

    private static string NewPackage()
    {
        string package = NewDir("package");
        string stub = Path.Combine(Meta("RepoRoot"), "stubs", "UpdatePackage");
        // Copying stub + "/." puts the folder's contents, hidden files included, into the package
        // folder instead of nesting the stub folder inside it.
        Process.Start("cp", new[] { "-r", stub + "/.", package }).WaitForExit();
        return package;
    }

    private static int RunBridge(string workDir, int migrateExitCode, params string[] args)
    {
        var info = new ProcessStartInfo("xvfb-run") { WorkingDirectory = workDir, UseShellExecute = false };
        // sh -c takes Script and then "bridge" as $0, so "$@" inside Script expands to the bridge
        // exe followed by the test's arguments; -a lets xvfb-run pick a free display.
        foreach (string a in new[] { "-a", "sh", "-c", Script, "bridge", Meta("BridgeExe") }.Concat(args))
            info.ArgumentList.Add(a);
        info.Environment["MIGRATE_EXIT_CODE"] = migrateExitCode.ToString();
        using (Process p = Process.Start(info))
        {
            // Fails instead of hanging after 60 seconds; Script itself polls for a window up to
            // 150 times, 0.2 s apart.
            Assert.True(p.WaitForExit(60000));
            return p.ExitCode;
        }
    }

    [Fact]
    public void MigratesThenStartsTheCoreWithTheThreeArguments()
    {
        string package = NewPackage(), client = NewDir("client"), work = NewDir("work");
        Assert.Equal(0, RunBridge(work, 0, package, client, "game.exe"));
        string coreLog = Path.Combine(package, "moli_Data", "core.log");
        // core.log can appear after the bridge has exited, so the test polls for it for up to 10 s
        // and then waits 200 ms more for the writing to finish.
        for (int i = 0; i < 100 && !File.Exists(coreLog); i++) System.Threading.Thread.Sleep(100);
        System.Threading.Thread.Sleep(200);
        Assert.Equal("--migrate-only in " + package + "\n", File.ReadAllText(Path.Combine(package, "migrate.log")));
        Assert.Equal(new[] { "arg:" + package, "arg:" + client, "arg:game.exe", "cwd:" + work },
            File.ReadAllLines(coreLog));
        Assert.Contains("cdnUrl|", File.ReadAllText(Path.Combine(client, "moli_Data", "customConfig.txt")));
    }

    [Theory]
    [InlineData("count")]
    [InlineData("quote")]
    [InlineData("incomplete")]
    [InlineData("migration")]
    public void FailuresEndInTheDialogAndExitCodeOne(string failure)
    {
        string package = NewPackage(), client = NewDir("client"), work = NewDir("work");
        // incomplete removes the client executable from the package, count passes only two
        // arguments, quote puts a double quote in the third argument, and migration makes the
        // migrate stub exit with 3.
        if (failure == "incomplete") File.Delete(Path.Combine(package, ClientName));
        string[] args = failure == "count" ? new[] { package, client }
            : new[] { package, client, failure == "quote" ? "game\".exe" : "game.exe" };
        Assert.Equal(1, RunBridge(work, failure == "migration" ? 3 : 0, args));
        Assert.False(File.Exists(Path.Combine(package, "moli_Data", "core.log")));
        // The files reveal how far each failure got: count stops before the client config is
        // written, while the others get past it; migrate.log shows that quote and migration failed
        // after migration ran and incomplete failed before it.
        Assert.Equal(failure != "count", File.Exists(Path.Combine(client, "moli_Data", "customConfig.txt")));
        Assert.Equal(failure == "quote" || failure == "migration", File.Exists(Path.Combine(package, "migrate.log")));
    }
}
