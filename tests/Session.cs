using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as example/ does, in a fresh data folder, and records what it prints. Without a
/// server the requests go to a closed loopback port.
/// </summary>
public sealed class Session : IDisposable
{
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;
    private readonly ScoreboardServer server;

    public Session(string prefs = null, bool withServer = false, bool offline = false)
    {
        Directory.CreateDirectory(DataDir);
        if (prefs != null) File.WriteAllText(Path.Combine(DataDir, "playerprefs.json"), prefs);
        string url = "http://127.0.0.1:" + FreePort();
        if (withServer) server = new ScoreboardServer(url + "/");
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
        Console.SetOut(output);
        Restart(offline);
    }

    public string ServerUrl => Environment.GetEnvironmentVariable("GAME_SERVER_URL");
    public string Output => output.ToString();
    public string Screen => Host.Screen();
    public IEnumerable<Item> Items => Engine.Live().Select(g => g.GetComponent<Item>()).Where(i => i != null && i.gameObject.activeInHierarchy).ToList();
    public int Lives => Screen.Split('\n').Count(l => l.StartsWith("image Life"));

    /// <summary>Quits and starts the program again on the same saved data.</summary>
    public void Restart(bool offline = false)
    {
        Engine.Reset();
        if (offline) Application.internetReachability = NetworkReachability.NotReachable;
        UnityEngine.Random.InitState(7);
        Host.Start();
    }

    public void Do(params string[] commands)
    {
        foreach (string command in commands) Host.Execute(command);
    }

    public T Find<T>() => Engine.Live().Select(g => g.GetComponent<T>()).First(c => c != null);

    public float BinX(string bin) => Engine.Live().First(g => g.name == bin && g.GetComponent<Collider2D>() != null).transform.position.x;

    /// <summary>Swaps the bin under the item's column for this one, unless it stands there already.</summary>
    public void MoveUnder(string bin, Item item)
    {
        string under = Scenes.BinNames.First(b => Math.Abs(BinX(b) - item.transform.position.x) < 0.1f);
        if (under != bin) Do("click " + bin, "click " + under);
    }

    /// <summary>
    /// Plays up to the given seconds, putting under each falling item, lowest first, the bin that
    /// binFor names, unless a lower item needs one of the two bins.
    /// </summary>
    public void Play(float seconds, Func<Item, string> binFor, Func<bool> until)
    {
        for (float t = 0f; t < seconds && !until(); t += 0.25f)
        {
            var placed = new List<string>();
            foreach (Item item in Items.OrderBy(i => i.transform.position.y))
            {
                string under = Scenes.BinNames.First(b => Math.Abs(BinX(b) - item.transform.position.x) < 0.1f);
                string bin = item.transform.position.y < -3.9f || item.IsRebounce() ? under : binFor(item);
                if (!placed.Contains(bin) && !placed.Contains(under)) MoveUnder(bin, item);
                placed.Add(bin);
                placed.Add(under);
            }
            Do("wait 0.25");
        }
        Assert.True(until(), "the game did not get there in time\n" + Screen);
    }

    public static string Right(Item item) => item.IsTrash() ? item.GetTrashType() : "Basket";

    public static string Wrong(Item item) => item.IsTrash() ? (item.GetTrashType() == "Garbage" ? "Compost" : "Garbage") : "Recycling";

    /// <summary>Scores the given points, then sorts wrongly until the game is over.</summary>
    public void PlayToGameOver(int score)
    {
        Do("click Play");
        Play(120f, Right, () => Screen.Contains($"text Score \"{score}\""));
        Play(120f, Wrong, () => Screen.Contains("GameOverMenu") || Screen.Contains("button Restart"));
    }

    public void Dispose()
    {
        Engine.Reset();
        server?.Dispose();
        Console.SetOut(console);
        Directory.Delete(DataDir, true);
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
