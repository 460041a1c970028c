/*
 * Downloads leaderboard data once at start, parses it into the serializable classes below, and
 * shows one time frame at a time as instantiated UI rows. The selected time frame and sort key are
 * kept in two string fields. Both the fetch callback and ChangeLeaderboardTimeFrame use them to
 * pick a board from the cached leaderboards and sort it, while ChangeLeaderboardSorting re-sorts
 * the board already selected. ErrorMessage, HighlightSelection and both Change methods need
 * uiManager, which Start assigns. When the device is offline, the request fails or there is no
 * board to show, a warning is shown through the UI manager instead of rows.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System.Linq;
using System;

#region Classes
/// <summary>
/// JsonUtility reads and writes the public fields of Serializable classes, so the field names here
/// and below must match the JSON keys exactly.
/// </summary>
[Serializable]
public class ScoreData
{
    public string PlayerID;
    public int Score;
}

[Serializable]
public class UsernameData
{
    public string PlayerID;
    public string Username;
}

[Serializable]
public class LeaderboardEntry
{
    public string Username;
    public int TotalScore;
    public int HighestScore;
}

[Serializable]
public class Leaderboard
{
    /// <summary>
    /// Must match the list key in the GetLeaderboards response, or the list is left unfilled.
    /// </summary>
    public List<LeaderboardEntry> LeaderboardEntryList;
}

[Serializable]
public class Leaderboards
{
    public Leaderboard AllTime;
    public Leaderboard Monthly;
    public Leaderboard Weekly;
    public Leaderboard Daily;
}

[Serializable]
public class UsernameEntry
{
    public string playerID;
    public string username;
}

[Serializable]
public class Usernames
{
    public UsernameEntry[] entries;
}
#endregion

public class LeaderboardManager : MonoBehaviour
{
    // references
    [Header("References")]
    [SerializeField] private GameObject leaderboardEntryPrefab;
    [SerializeField] private Transform leaderboardEntryParent;
    /// <summary>
    /// Null until a fetch succeeds, and reset to null after a failed one;
    /// ChangeLeaderboardTimeFrame checks this before choosing a board.
    /// </summary>
    private Leaderboards leaderboards;

    // private variables
    private string currentTimeFrame = "ALLTIME";
    /// <summary>
    /// SortLeaderboard handles only "TOTAL" and "HIGHEST"; any other value gives back a board whose
    /// list is null.
    /// </summary>
    private string currentSorting = "TOTAL";
    private Leaderboard currentLeaderboard;
    private UIManager uiManager;

    void Start()
    {
        uiManager = GameObject.Find("UIManager").GetComponent<UIManager>();
        FetchLeaderboards();
    }

    public void FetchLeaderboards()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ErrorMessage(); // Handle no internet connection
            leaderboards = null; // Reset leaderboards
            ClearLeaderboard(); // Clear leaderboard UI
            return;
        }

        // call GetLeaderboards azure function
        string url = "https://scoreboard-service.example/api/GetLeaderboards?code=YOUR_FUNCTION_KEY";
        // The callbacks run later, when the request finishes. On error the old rows stay on
        // screen, while the offline branch above clears them.
        WebRequests.Get(url, 
            onError: error => 
            {
                Debug.LogError($"Error: {error}");
                ErrorMessage(); // Handle error
                leaderboards = null; // Reset leaderboards
            },
            onResult: response =>
            {
                leaderboards = JsonUtility.FromJson<Leaderboards>(response);

                // If parsing returns null, nothing is redrawn and no warning is shown.
                if (leaderboards != null)
                {
                    // Set leaderboard for the current time frame and sorting
                    switch (currentTimeFrame)
                    {
                        // A time frame that matches none of these cases leaves currentLeaderboard
                        // as it was.
                        case "ALLTIME":
                            currentLeaderboard = SortLeaderboard(leaderboards.AllTime, currentSorting);
                            break;
                        case "MONTHLY":
                            currentLeaderboard = SortLeaderboard(leaderboards.Monthly, currentSorting);
                            break;
                        case "WEEKLY":
                            currentLeaderboard = SortLeaderboard(leaderboards.Weekly, currentSorting);
                            break;
                        case "DAILY":
                            currentLeaderboard = SortLeaderboard(leaderboards.Daily, currentSorting);
                            break;
                    }

                    // Populate leaderboard UI
                    PopulateLeaderboard(currentLeaderboard);
                }
            });
    }

    private void PopulateLeaderboard(Leaderboard leaderboard)
    {
        if (leaderboard == null)
        {
            ErrorMessage(); // Handle no data
            return;
        }

        // Rows are cleared only after the null check, so a null board keeps the previous rows and
        // just adds the warning.
        ClearLeaderboard(); // Clear existing entries
        int rank = 1; // Initialize rank

        foreach (var entry in leaderboard.LeaderboardEntryList)
        {
            // Rank comes from list position, so the list must already be sorted. Tied scores get
            // different ranks: two entries of 50 at the top get ranks 1 and 2.
            GameObject leaderboardEntry = Instantiate(leaderboardEntryPrefab, leaderboardEntryParent);
            LeaderboardEntryUI entryUI = leaderboardEntry.GetComponent<LeaderboardEntryUI>();
            entryUI.SetEntryData(rank, entry.Username.ToString(), entry.TotalScore, entry.HighestScore);
            rank++;
        }
    }

    public void ClearLeaderboard()
    {
        foreach (Transform child in leaderboardEntryParent)
        {
            // Destroy takes effect at the end of the frame, so these children still exist until
            // then.
            Destroy(child.gameObject);
        }
    }

    public void HighlightSelection() // Highlight selected leaderboard filters
    {
        uiManager.SetLeaderboardTimeFrameText(currentTimeFrame); // Set time frame text
        uiManager.SetLeaderboardSortingText(currentSorting); // Set sorting text
    }

    private Leaderboard SortLeaderboard(Leaderboard leaderboard, string sorting)
    {
        if (leaderboard == null)
        {
            return null;
        }

        // Returns a new board and leaves the input list unchanged. OrderByDescending is stable, so
        // entries with equal scores keep their incoming order.
        Leaderboard sortedLeaderboard = new Leaderboard();
        switch (sorting)
        {
            case "TOTAL":
                sortedLeaderboard.LeaderboardEntryList = leaderboard.LeaderboardEntryList.OrderByDescending(entry => entry.TotalScore).ToList();
                break;
            case "HIGHEST":
                sortedLeaderboard.LeaderboardEntryList = leaderboard.LeaderboardEntryList.OrderByDescending(entry => entry.HighestScore).ToList();
                break;
        }
        return sortedLeaderboard;
    }

    public void ChangeLeaderboardTimeFrame(string timeFrame) // Change leaderboard time frame
    {
        currentTimeFrame = timeFrame;
        // The label is updated before the null check, so it shows the new time frame even when
        // there is no data.
        uiManager.SetLeaderboardTimeFrameText(currentTimeFrame); // Set time frame text

        if (leaderboards == null)
        {
            ErrorMessage(); // Handle no data
            return;
        }
        
        switch (currentTimeFrame)
        {
            case "ALLTIME":
                currentLeaderboard = SortLeaderboard(leaderboards.AllTime, currentSorting);
                break;
            case "MONTHLY":
                currentLeaderboard = SortLeaderboard(leaderboards.Monthly, currentSorting);
                break;
            case "WEEKLY":
                currentLeaderboard = SortLeaderboard(leaderboards.Weekly, currentSorting);
                break;
            case "DAILY":
                currentLeaderboard = SortLeaderboard(leaderboards.Daily, currentSorting);
                break;
        }

        PopulateLeaderboard(currentLeaderboard); // Populate leaderboard UI
    }

    public void ChangeLeaderboardSorting(string sorting) // Change leaderboard sorting
    {
        currentSorting = sorting;
        uiManager.SetLeaderboardSortingText(currentSorting); // Set sorting text

        // This re-sorts the board that is already sorted. Because the sort is stable, ties keep
        // the previous order. For example, A (total 10, highest 5) and B (total 8, highest 5) stay
        // A then B under HIGHEST. A null board makes PopulateLeaderboard show the warning.
        currentLeaderboard = SortLeaderboard(currentLeaderboard, currentSorting);
        
        PopulateLeaderboard(currentLeaderboard); // Populate leaderboard UI
    }

    public void ErrorMessage() // Show error message
    {
        uiManager.SetWarning(true); // Set warning
    }
}
