/*
 * Checks how ProductionRoute.Prepare rewrites a client's moli_Data/customConfig.txt so that it
 * ends with a single cdnUrl entry pointing at ProductionRoute.Cdn. Each test makes a fresh
 * temporary client folder, then writes the config or leaves it missing. It calls Prepare and
 * compares the resulting file and the backup beside it. The backup holds the bytes from before the
 * rewrite, and content already in its final form is neither written nor backed up.
 */
using System.IO;
using System.Text;
using Xunit;

public class ProductionRouteTests
{
    private static string NewClient()
    {
        string dir = Path.Combine(Path.GetTempPath(), "route-" + Path.GetRandomFileName());
        Directory.CreateDirectory(Path.Combine(dir, "moli_Data"));
        return dir;
    }

    private static string Config(string client) => Path.Combine(client, "moli_Data", "customConfig.txt");
    private static string Backup(string client) => Path.Combine(client, "moli_Data", "customConfig.before-senjing-testforce.txt");
    private static string CdnLine => "cdnUrl|" + ProductionRoute.Cdn + "\n";

    [Fact]
    public void MissingFileGivesOnlyTheCdnLineAndNoBackup()
    {
        string client = NewClient();
        ProductionRoute.Prepare(client);
        Assert.Equal(CdnLine, File.ReadAllText(Config(client)));
        Assert.False(File.Exists(Backup(client)));
    }

    [Fact]
    public void CrlfAndBomInputIsRewrittenKeepingOtherLinesInOrder()
    {
        string client = NewClient();
        byte[] input = Encoding.UTF8.GetPreamble();
        input = Concat(input, Encoding.UTF8.GetBytes("b|2\r\n cdnUrl|old\r\na|1\r\ncdnUrl|older\r\n"));
        File.WriteAllBytes(Config(client), input);
        ProductionRoute.Prepare(client);
        // Both cdnUrl lines are dropped, the indented one too, along with the BOM and every CR,
        // while b|2 and a|1 keep their order ahead of the appended CdnLine; the backup must match
        // the original input byte for byte.
        Assert.Equal(Encoding.UTF8.GetBytes("b|2\na|1\n" + CdnLine), File.ReadAllBytes(Config(client)));
        Assert.Equal(input, File.ReadAllBytes(Backup(client)));
    }

    [Fact]
    public void UnchangedContentWritesNothingAndOnlyTheFirstChangeIsBackedUp()
    {
        string client = NewClient();
        File.WriteAllText(Config(client), "first\n");
        ProductionRoute.Prepare(client);
        File.WriteAllText(Config(client), "second\n" + CdnLine);
        ProductionRoute.Prepare(client);
        Assert.Equal("first\n", File.ReadAllText(Backup(client)));
        Assert.Equal("second\n" + CdnLine, File.ReadAllText(Config(client)));

        // With the backup removed and the config back-dated, the third call shows that final-form
        // content is left untouched: no new backup appears and the year-2000 write time survives.
        File.Delete(Backup(client));
        File.SetLastWriteTimeUtc(Config(client), new System.DateTime(2000, 1, 1));
        ProductionRoute.Prepare(client);
        Assert.False(File.Exists(Backup(client)));
        Assert.Equal(2000, File.GetLastWriteTimeUtc(Config(client)).Year);
    }

    private static byte[] Concat(byte[] a, byte[] b)
    {
        byte[] all = new byte[a.Length + b.Length];
        a.CopyTo(all, 0);
        b.CopyTo(all, a.Length);
        return all;
    }
}
