// Stand-in for the game's leaderboard server (not the real service): HttpListener on a loopback
// address, data in memory, the "code=" query ignored.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

public sealed class ScoreboardServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly List<(string player, int score, DateTime time)> scores = new List<(string, int, DateTime)>();
    private readonly Dictionary<string, string> usernames = new Dictionary<string, string>();

    /// <summary>Starts serving at a prefix such as http://127.0.0.1:5080/.</summary>
    public ScoreboardServer(string prefix)
    {
        listener.Prefixes.Add(prefix);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public static void Main(string[] args)
    {
        string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
        using var server = new ScoreboardServer(prefix);
        Console.WriteLine("Scoreboard server stand-in listening on " + prefix);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Dispose() => listener.Close();

    private void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            int status = 200;
            string body;
            try
            {
                lock (scores) body = Handle(context.Request.Url.AbsolutePath, context.Request.HttpMethod, new StreamReader(context.Request.InputStream).ReadToEnd());
                if (body == null) (status, body) = (404, "Not found");
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException || e is KeyNotFoundException)
            {
                (status, body) = (400, "Bad request");
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    private string Handle(string path, string method, string body)
    {
        if (method == "GET" && path == "/api/GetLeaderboards") return Leaderboards(DateTime.UtcNow);
        if (method != "POST") return null;
        switch (path)
        {
            case "/api/UpdateScore":
                JsonElement score = JsonDocument.Parse(body).RootElement;
                scores.Add((score.GetProperty("PlayerID").GetString(), score.GetProperty("Score").GetInt32(), DateTime.UtcNow));
                return "OK";
            case "/api/UpdateBelatedScores":
                JsonElement belated = JsonDocument.Parse(body).RootElement;
                string player = belated.GetProperty("PlayerID").GetString();
                foreach (JsonElement entry in belated.GetProperty("Scores").EnumerateArray())
                {
                    DateTime time = DateTime.Parse(entry.GetProperty("Timestamp").GetString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                    scores.Add((player, entry.GetProperty("Score").GetInt32(), time));
                }
                return "OK";
            case "/api/UpdatePlayerUsername":
                JsonElement name = JsonDocument.Parse(body).RootElement;
                usernames[name.GetProperty("PlayerID").GetString()] = name.GetProperty("Username").GetString();
                return "OK";
        }
        return null;
    }

    /// <summary>One entry a player over that player's scores in each period: this calendar month, this week from Monday, today (UTC).</summary>
    private string Leaderboards(DateTime now)
    {
        DateTime today = now.Date;
        object Board(DateTime from) => new
        {
            LeaderboardEntryList = scores.Where(s => s.time >= from).GroupBy(s => s.player).Select(g => new
            {
                Username = usernames.TryGetValue(g.Key, out string username) ? username : g.Key,
                TotalScore = g.Sum(s => s.score),
                HighestScore = g.Max(s => s.score),
            }).ToList(),
        };
        return JsonSerializer.Serialize(new
        {
            AllTime = Board(DateTime.MinValue),
            Monthly = Board(new DateTime(today.Year, today.Month, 1)),
            Weekly = Board(today.AddDays(-(((int)today.DayOfWeek + 6) % 7))),
            Daily = Board(today),
        });
    }
}
