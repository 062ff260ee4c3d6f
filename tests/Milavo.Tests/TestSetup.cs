using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using Milavo.OfflineApp.Common;

// The app keeps its state in statics (State, My, Events), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Milavo.Tests;

internal static class TestSetup
{
    /// <summary>
    /// The app keeps its REST client and hub address from their first use, so one address on this
    /// machine is chosen for the whole run; nothing listens there unless a test starts it.
    /// </summary>
    public static readonly int ApiPort = freePort();
    public static readonly string DataFolder = Directory.CreateTempSubdirectory("milavo-data").FullName;

    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("MILAVO_API_BASE", $"http://127.0.0.1:{ApiPort}");
        Environment.SetEnvironmentVariable("MILAVO_FILES_BASE", $"http://127.0.0.1:{ApiPort}/files");
        // My.DataFolder is under CommonApplicationData; the tests keep their files apart.
        typeof(My).GetField("dataFolder", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, DataFolder);
    }

    public static string LogsFolder => Path.Combine(DataFolder, "logs");

    /// <summary>
    /// A private field of one of the app's objects, for what a test cannot see otherwise.
    /// </summary>
    public static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(owner)!;

    /// <summary>
    /// Waits up to ten seconds for what the app does in the background.
    /// </summary>
    public static async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++)
            await Task.Delay(100);
        Assert.True(condition());
    }

    private static int freePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
