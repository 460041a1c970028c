using System.Collections;
using UnityEngine;

public class GameManager : MonoBehaviour 
{
    // References
    [Header("Backgrounds")]
    [SerializeField] private GameObject[] backgrounds;
    private int currentBackgroundIndex;

    // Private variables
    private TrashManager trashManager; // Store trashManager
    private UIManager uiManager; // Store uiManager
    private AudioManager audioManager; // Store audioManager
    private OfflineScoreManager offlineScoreManager; // Store OfflineScoreManager
    private UsernameHandler usernameHandler; // Store UsernameHandler
    private string currentVersion = "1.0.9";

    // Public variables
    public bool isPaused; // Store pause status
    private bool isBackgroundMusicPlaying;

    // Score
    private int currentScore; // Store current score

    // Methods ##########

    // ### Unity ###

    void Awake() // Called when a script instance is being loaded
    {
        uiManager = GameObject.Find("UIManager").GetComponent<UIManager>();
        trashManager = GameObject.Find("TrashManager").GetComponent<TrashManager>();
        offlineScoreManager = GetComponent<OfflineScoreManager>();
        usernameHandler = GameObject.Find("UIManager").GetComponent<UsernameHandler>();

        // Runs before the version check, so a first launch that wipes PlayerPrefs still re-saves
        // the chosen background afterwards only if SetBackground is called again.
        SetBackground(PlayerPrefs.GetInt("Background", 0));

        // A missing Version key is treated as a fresh install: all prefs and offline scores are
        // wiped once, then the version is stored.
        if (!PlayerPrefs.HasKey("Version"))
        {
            ResetPlayer();
            PlayerPrefs.SetString("Version", currentVersion);
        }

        // A different stored version is only overwritten; no data is reset on upgrade.
        if (PlayerPrefs.GetString("Version") != currentVersion)
        {
            PlayerPrefs.SetString("Version", currentVersion);
        }

        // GamesPlayed = 0 selects the slower training curve in TrashManager.UpdateRatesOverTime.
        if (!PlayerPrefs.HasKey("GamesPlayed"))
        {
            PlayerPrefs.SetInt("GamesPlayed", 0);
        }

        PlayerPrefs.Save();
    }

    void Start()
    {
        audioManager = AudioManager.instance; // Set AudioManager instance
        StartBackgroundMusic(); // Start background music
    }

    void Update()
    {
        
    }

    public int GetBackgroundIndex()
    {
        return currentBackgroundIndex;
    }

    public void SetBackground(int index)
    {
        // The old background is hidden before the index is clamped, so currentBackgroundIndex must
        // already be valid; it starts at 0, which needs at least one background.
        backgrounds[currentBackgroundIndex].SetActive(false);
        index = Mathf.Clamp(index, 0, backgrounds.Length - 1);
        currentBackgroundIndex = index;
        PlayerPrefs.SetInt("Background", currentBackgroundIndex);
        PlayerPrefs.Save();
        backgrounds[currentBackgroundIndex].SetActive(true);
    }

    // ### Game Control ###
    public void Pause() // Pause game
    {
        Time.timeScale = 0f; // Pause the game
        isPaused = true;
    }

    public void Resume() // Resume game
    {
        Time.timeScale = 1f; // Resume the game
        isPaused = false;
    }

    /// <summary>
    /// isPaused is set but Time.timeScale stays unchanged, so coroutines and WaitForSeconds keep
    /// running after game over.
    /// </summary>
    public void GameOver(string itemName, string correctBin) // Game over
    {
        StopBackgroundMusic(); // Stop background music
        audioManager.Play("gameOver"); // Play game over sound
        isPaused = true; // Pause the game

        string gameOverMessage = $"{itemName} DID NOT FALL INTO {correctBin} BIN!";
        string scoreMessage = "SCORE: " + currentScore.ToString();
        // Local high score, total and games played are saved before the upload starts, so they
        // count even if the upload fails or goes offline.
        UpdatePlayerPrefsScore(currentScore); // Update player prefs
        StartCoroutine(UploadScoresCoroutine(currentScore));
        string highscoreMessage = "HIGHSCORE: " + PlayerPrefs.GetInt("HighScore", 0).ToString();
        string totalTrashMessage = "TOTAL TRASH: " + PlayerPrefs.GetInt("TotalTrash", 0).ToString();
        uiManager.GameOverScreen(gameOverMessage, scoreMessage, highscoreMessage, totalTrashMessage); // Show game over screen
    }

    public void Score()
    {
        // Random.Range with ints excludes the upper bound, so this picks one of the clips
        // "impact1" to "impact20".
        int randomIndex = UnityEngine.Random.Range(1, 21); // Get a random index between 1 and 20
        audioManager.Play("impact" + randomIndex.ToString()); // Play score
        currentScore++; // Increment score
        uiManager.UpdateScore(currentScore); // Update score UI
    }

    private void UpdatePlayerPrefsScore(int score)
    {
        if (score > PlayerPrefs.GetInt("HighScore", 0)) 
        {
            PlayerPrefs.SetInt("HighScore", score); // Set new high score
        }

        // Total trash adds every game's score, including 0; GamesPlayed rises by one per finished
        // game.
        PlayerPrefs.SetInt("TotalTrash", PlayerPrefs.GetInt("TotalTrash", 0) + score); // Update total trash recycled
        PlayerPrefs.SetInt("GamesPlayed", PlayerPrefs.GetInt("GamesPlayed", 0) + 1); // Update games played
        PlayerPrefs.Save(); // Save player prefs
    }

    public void StartGame() // Start the original game logic
    {
        StartBackgroundMusic(); // Start background music
        currentScore = 0; // Reset score
        uiManager.UpdateScore(currentScore); // Update score UI

        trashManager.StartGame(); // Start trash manager
    }

    public void StopGame()
    {
        // The "null" strings are never read because gameOverScreen is false, so no game over
        // screen or score upload follows.
        trashManager.StopGame("null", "null", false); // Stop game
    }

    public void StartBackgroundMusic()
    {
        // The flag stops a second Play call from restarting music that is already running.
        if (!isBackgroundMusicPlaying)
        {
            isBackgroundMusicPlaying = true;
            audioManager.Play("BackgroundMusic"); // Play background music
        }
    }

    public void StopBackgroundMusic()
    {
        isBackgroundMusicPlaying = false;
        audioManager.Stop("BackgroundMusic"); // Stop background music
    }

    public int GetTotalScore()
    {
        return PlayerPrefs.GetInt("TotalTrash", 0);
    }

    public void ToggleMusic()
    {
        audioManager.MuteMusic(); // Toggle music mute
    }

    public void ToggleSoundEffects()
    {
        audioManager.MuteSoundEffects(); // Toggle sound effects mute
    }

    public void UpdateLives(int lives)
    {
        uiManager.UpdateLives(lives);
    }

    /// <summary>
    /// With no connection or no player ID the score is queued offline and nothing is sent;
    /// otherwise queued scores go first and the current score only after they succeed.
    /// </summary>
    public IEnumerator UploadScoresCoroutine(int score)
    {
        // Check internet connectivity
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            offlineScoreManager.AppendScore(score);
            yield break;
        }

        string playerID = UnityAuthentication.GetPlayerID();
        if (string.IsNullOrEmpty(playerID))
        {
            offlineScoreManager.AppendScore(score);
            yield break;
        }

        // Try to upload offline scores
        offlineScoreManager.TryUploadOfflineScores(
            playerID,
            onSuccess: () =>
            {
                // Upload the player's current score only if it's greater than 0
                if (score > 0)
                {
                    UpdatePlayerScore(playerID, score);
                }

                // Update the username if there was a recent change
                UpdatePlayerUsername();
            },
            onError: error =>
            {
                Debug.LogError($"Failed to upload offline scores: {error}");
                // If queued scores fail, the current score joins the queue rather than being sent
                // alone.
                offlineScoreManager.AppendScore(score); // Save the current score locally if upload fails
            }
        );

        yield return null; // Ensure coroutine continuity
    }

    public void UpdatePlayerUsername()
    {
        // Check if the username was updated
        if (usernameHandler.IsUsernameUpdated())
        {
            usernameHandler.PostUsername();
        }
    }

    public void UpdatePlayerScore(string playerID, int score)
    {
        // Create the JSON payload
        string payload = JsonUtility.ToJson(new ScoreData
        {
            PlayerID = playerID,
            Score = score
        });

        // Call the UpdateScore Azure Function
        string url = "https://scoreboard-service.example/api/UpdateScore?code=YOUR_FUNCTION_KEY";
        WebRequests.PostJson(url, payload,
            onError: (error) => 
            {
                Debug.LogError($"Error: {error}");
                // A failed upload is queued offline for the next successful connection.
                offlineScoreManager.AppendScore(score);
            },
            onResult: (response) => 
            {
            });
    }

    private void ResetPlayer()
    {
        // Clears every PlayerPrefs key, including Background and HighScore.
        PlayerPrefs.DeleteAll();
        offlineScoreManager.DeleteOfflineScores();
        PlayerPrefs.Save();
    }
}
