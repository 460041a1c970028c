using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;

[Serializable]
public class OfflineScoreEntry
{
    public int Score;
    /// <summary>
    /// Round-trip "o" format in UTC, for example 2024-09-01T08:00:00.0000000Z.
    /// </summary>
    public string Timestamp; // Store the timestamp as a string
}

[Serializable]
public class BelatedScoreData
{
    public string PlayerID;
    public List<OfflineScoreEntry> Scores;
}

[Serializable]
public class OfflineScoreData
{
    public List<OfflineScoreEntry> Scores;  // List of scores with timestamps
}

/// <summary>
/// Keeps scores earned offline in persistentDataPath/data/offlineScores.json as {"Scores":[...]}
/// until they are uploaded.
/// </summary>
public class OfflineScoreManager : MonoBehaviour
{
    // Worked out on use, so GameManager.Awake can delete the file on a fresh install before this
    // component has started.
    private string filePath => Path.Combine(Application.persistentDataPath + "/data/", ScoreFileName);
    private const string ScoreFileName = "offlineScores.json";

    void Awake()
    {
        // Check if data folder exists, if not, create.
        if (!Directory.Exists(Path.Combine(Application.persistentDataPath, "data")))
        {
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "data"));
        }
    }

    // Function to append a score to the offline scores file
    public void AppendScore(int score)
    {
        // Zero and negative scores are dropped and nothing is written.
        if (score <= 0) return;

        // The whole file is read and rewritten on every append.
        List<OfflineScoreEntry> scoreEntries = LoadOfflineScores();

        // Create a new score entry with the score and current timestamp
        OfflineScoreEntry newScoreEntry = new OfflineScoreEntry
        {
            Score = score,
            Timestamp = DateTime.UtcNow.ToString("o") // Store timestamp as ISO 8601 string
        };

        // Append the new score entry to the list
        scoreEntries.Add(newScoreEntry);

        // Save the updated list to file
        SaveOfflineScores(scoreEntries);
    }

    // Function to upload offline scores to the leaderboard
    public void TryUploadOfflineScores(string playerID, Action onSuccess, Action<string> onError)
    {
        // Load the offline scores from file
        List<OfflineScoreEntry> scoreEntries = LoadOfflineScores();

        // With nothing stored no request is sent, and callers get the same success path as after
        // an upload.
        if (scoreEntries.Count == 0)
        {
            onSuccess?.Invoke();
            return;
        }

        // Prepare the data to send
        string jsonData = JsonUtility.ToJson(new BelatedScoreData { PlayerID = playerID, Scores = scoreEntries });

        // Send the score to the API
        string url = "https://leaderboard-api.example/api/UpdateBelatedScores?" + "code=YOUR_FUNCTION_KEY";

        WebRequests.PostJson(url, jsonData, (error) =>
        {
            Debug.LogError("Failed to upload offline scores: " + error);
            onError?.Invoke(error);  // Call the error callback
        }, (response) =>
        {
            // The uploaded entries are removed only after the server accepts the upload; on error
            // they stay on disk for the next attempt. Scores appended while the request was in
            // flight follow them and stay queued.
            List<OfflineScoreEntry> remaining = LoadOfflineScores();
            remaining.RemoveRange(0, Math.Min(scoreEntries.Count, remaining.Count));
            if (remaining.Count == 0)
                ClearOfflineScores();
            else
                SaveOfflineScores(remaining);
            onSuccess?.Invoke();  // Call the success callback
        });
    }

    // Function to load the offline scores from the file
    List<OfflineScoreEntry> LoadOfflineScores()
    {
        if (File.Exists(filePath))
        {
            string json = File.ReadAllText(filePath);
            var data = JsonUtility.FromJson<OfflineScoreData>(json);
            // A file holding only "{}" parses with Scores null, which is why the empty list is
            // needed here.
            return data.Scores ?? new List<OfflineScoreEntry>();
        }
        return new List<OfflineScoreEntry>();
    }

    // Function to save the offline scores to the file
    void SaveOfflineScores(List<OfflineScoreEntry> scoreEntries)
    {
        string json = JsonUtility.ToJson(new OfflineScoreData { Scores = scoreEntries });
        File.WriteAllText(filePath, json);
    }

    // Function to clear the file
    void ClearOfflineScores()
    {
        // Writes an empty object instead of deleting the file; LoadOfflineScores then reads a null
        // Scores list and returns an empty one.
        File.WriteAllText(filePath, "{}");
    }

    // Function to delete the file
    public void DeleteOfflineScores()
    {
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }

    /////////////////////////////////////////////
    // Testing

    public void TestBelatedScoreSorting()
    {
        DeleteOfflineScores();

        // Manually add some scores with old timestamps (for testing)
        List<OfflineScoreEntry> testScores = new List<OfflineScoreEntry>();

        Debug.Log("Created test score 1");
        testScores.Add(new OfflineScoreEntry {Score = 4000, Timestamp = new DateTime(2024, 9, 1, 8, 0, 0, DateTimeKind.Utc).ToString("o")});
        Debug.Log("Created test score 2");
        testScores.Add(new OfflineScoreEntry {Score = 300, Timestamp = new DateTime(2024, 9, 16, 8, 0, 0, DateTimeKind.Utc).ToString("o")});
        Debug.Log("Created test score 3");
        // Scores 3 and 4 share the same timestamp, today at 08:00 UTC.
        testScores.Add(new OfflineScoreEntry {Score = 20, Timestamp = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, 8, 0, 0, DateTimeKind.Utc).ToString("o")});
        Debug.Log("Created test score 4");
        testScores.Add(new OfflineScoreEntry {Score = 1, Timestamp = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, 8, 0, 0, DateTimeKind.Utc).ToString("o")});

        foreach (var entry in testScores)
        {
            Debug.Log($"Score: {entry.Score}, Timestamp: {entry.Timestamp}");
        }

        Debug.Log("Current time: " + DateTime.UtcNow.ToString("o"));

        // Save the offline scores file
        SaveOfflineScores(testScores);
    }
}
