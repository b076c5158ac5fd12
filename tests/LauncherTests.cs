using System.Diagnostics;
using System.Text;
using Xunit;

namespace HeliumLauncher.Tests;

public class LauncherTests : IDisposable
{
    static readonly string Stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs"));
    readonly string data = Path.GetTempFileName();
    readonly Process portal;

    public LauncherTests()
    {
        File.Copy(Path.Combine(Stubs, "portal.json"), data, true);
        portal = Process.Start(new ProcessStartInfo("python3", [Path.Combine(Stubs, "portal.py"), "0", data]) { RedirectStandardOutput = true })!;
    }

    public void Dispose()
    {
        portal.Kill();
        File.Delete(data);
    }

    string Launch(string ticket, int place, string clientChange = "")
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        foreach (var name in new[] { "HeliumLauncher.dll", "HeliumLauncher.runtimeconfig.json", "Newtonsoft.Json.dll" })
            File.Copy(Path.Combine(AppContext.BaseDirectory, name), Path.Combine(dir, name));
        File.Copy(Path.Combine(Stubs, "Helium.exe"), Path.Combine(dir, "Helium.exe"));
        File.AppendAllText(Path.Combine(dir, "Helium.exe"), clientChange);
        var link = "helium://" + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{{\"auth\":\"{ticket}\",\"gameid\":{place}}}")) + "/";
        var start = new ProcessStartInfo("dotnet", [Path.Combine(dir, "HeliumLauncher.dll"), link])
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
        };
        start.Environment["http_proxy"] = portal.StandardOutput.ReadLine();
        using var launcher = Process.Start(start)!;
        var output = launcher.StandardOutput.ReadToEnd();
        Directory.Delete(dir, true);
        return output;
    }

    [Fact]
    public void UnbannedTicketStartsClientWithJoinArguments() =>
        Assert.Contains("Helium.exe -a http://game-portal.example/ -j http://game-portal.example/game/2013player.php?authticket=alice-ticket&port=53641&ip=127.0.0.1 -t 1",
            Launch("alice-ticket", 2));

    [Fact]
    public void BannedTicketIsRefused()
    {
        var output = Launch("bob-ticket", 1);
        Assert.Contains("You are banned!", output);
        Assert.DoesNotContain("Helium.exe", output);
    }

    [Fact]
    public void ChangedClientIsRefused() =>
        Assert.Contains("Error code: 1", Launch("alice-ticket", 1, "# changed\n"));

    [Fact]
    public void OutdatedLauncherIsRefused()
    {
        File.WriteAllText(data, File.ReadAllText(data).Replace("0.0.2", "0.0.3"));
        Assert.Contains("Your launcher is out of date", Launch("alice-ticket", 1));
    }
}
