/*
 * Drives the game's screens by switching GameObjects on and off. These include the start menu,
 * milestones, leaderboard, settings, info, pause and game over screens, and the in-game HUD. Game
 * state changes go to GameManager, such as start, stop, pause, resume and the audio toggles.
 * Leaderboard work goes to LeaderboardManager and sentences come from SentenceLoader, both found
 * on this object. Elements are placed horizontally by copying only the x of helper transforms, and
 * panels are scaled from the canvas width. Most screen methods reapply MatchPosition or
 * ScaleGameObject after showing an element.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour {
    
    /// <summary>
    /// Helper points whose x positions define the horizontal slots that buttons and texts are moved
    /// to.
    /// </summary>
    [Header("HelpPoints")]
    [SerializeField] private Transform homeButtonX;
    [SerializeField] private Transform viewButtonX;
    [SerializeField] private Transform textX;
    [SerializeField] private Transform pauseButtonX;
    [SerializeField] private Transform tutorialButtonX;
    [SerializeField] private GameObject canvas;
    
    [Header("UI")]
    [SerializeField] private GameObject pauseButton;
    [SerializeField] private TextMeshProUGUI ingameScore;
    [SerializeField] private GameObject dimm;
    [SerializeField] private GameObject pauseMenu;
    [SerializeField] private GameObject gameOverMenu;
    [SerializeField] private TextMeshProUGUI messageText;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI highScoreText;
    [SerializeField] private TextMeshProUGUI totalScoreText;
    [SerializeField] private GameObject container;
    [SerializeField] private GameObject startMenu;
    [SerializeField] private GameObject homeButton;
    [SerializeField] private GameObject viewButton;
    [SerializeField] private GameObject[] milestoneButtons;
    [SerializeField] private GameObject milestoneTitle;
    [SerializeField] private GameObject infoScreen;
    [SerializeField] private GameObject items;
    [SerializeField] private GameObject infoButton;
    [SerializeField] private GameObject backToGameButton;
    [SerializeField] private GameObject settingsScreen;
    [SerializeField] private TextMeshProUGUI motivationalText;
    [SerializeField] private GameObject leaderboardScreen;
    [SerializeField] private TextMeshProUGUI[] leaderboardTimeFrames;
    [SerializeField] private TextMeshProUGUI[] leaderboardSortings;
    [SerializeField] private GameObject[] musicButtons;
    [SerializeField] private GameObject[] soundEffectsButtons;
    [SerializeField] private GameObject tutorialButton;
    [SerializeField] private GameObject warning;
    [SerializeField] private GameObject loadingText;
    [SerializeField] private GameObject[] containerLabels;
    [SerializeField] private GameObject livesContainer;
    [SerializeField] private GameObject[] livesArray;

    /// <summary>
    /// Records whether the milestone title and buttons are in their shown state, so Home can flip
    /// them back.
    /// </summary>
    private bool isViewVisible = true;
    private GameManager gameManager;
    private AudioManager audioManager;
    private SentenceLoader sentenceLoader;
    private LeaderboardManager leaderboardManager;

    private void Awake() {
        this.gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        this.sentenceLoader = GetComponent<SentenceLoader>();
        this.leaderboardManager = GetComponent<LeaderboardManager>();
        // Switching the container on and straight off lets Unity run Awake on any components
        // beneath it that have not yet been active. They then record their scale and references
        // before the first game while staying hidden.
        this.container.SetActive(true);
        this.container.SetActive(false);
        this.ingameScore.enabled = false;
    }
    
    private void Start() {
        this.audioManager = AudioManager.instance;

        MatchXPosition();
        ScaleGameObject(this.startMenu);

        // Toggling each child swaps which icon is showing, so the buttons match the stored mute
        // state.
        if(this.audioManager.IsMusicMuted()) {
            foreach(GameObject g in this.musicButtons) {
                ToggleChildren(g);
            }
        }

        if(this.audioManager.IsSoundEffectsMuted()) {
            foreach(GameObject g in this.soundEffectsButtons) {
                ToggleChildren(g);
            }
        }
    }

    public void Pause() {
        this.pauseMenu.SetActive(true);
        this.dimm.SetActive(true);
        this.pauseButton.SetActive(false);
        this.infoButton.SetActive(true);

        // While paused, the info button takes the view button's slot.
        MatchPosition(this.infoButton, this.viewButtonX);

        this.gameManager.Pause();
    }

    public void Resume() {
        this.pauseMenu.SetActive(false);
        this.dimm.SetActive(false);
        this.pauseButton.SetActive(true);

        MatchPosition(this.pauseButton, this.pauseButtonX);

        this.infoButton.SetActive(false);

        this.gameManager.Resume();
    }

    /// <summary>
    /// All values arrive as ready-made strings; this method only displays them and picks a new
    /// random motivational sentence.
    /// </summary>
    public void GameOverScreen(string message, string score, string highscore, string totalScore) {
        this.pauseButton.SetActive(false);
        this.dimm.SetActive(true);
        this.gameOverMenu.SetActive(true);

        this.messageText.text = message;
        this.scoreText.text = score;
        this.highScoreText.text = highscore;
        this.totalScoreText.text = totalScore;

        // Rescales the game-over panel to the current canvas width each time it opens.
        ScaleGameObject(this.gameOverMenu);
        this.motivationalText.text = this.sentenceLoader.GetRandomSentence();
    }

    public void UpdateScore(int score) {
        this.ingameScore.text = score.ToString();
    }

    public void Restart() {
        this.gameOverMenu.SetActive(false);

        // Resume brings back the pause button and unpauses GameManager before the new game starts.
        Resume();
        this.gameManager.StartGame();
        foreach(GameObject g in this.containerLabels){ g.SetActive(false); }
    }

    /// <summary>
    /// Stops the game and starts the background music first. Resume then closes the pause menu and
    /// unpauses, after which every screen is hidden and the start menu returns.
    /// </summary>
    public void Home() {
        this.gameManager.StopGame();
        gameManager.StartBackgroundMusic();
        Resume();

        this.pauseButton.SetActive(false);
        this.container.SetActive(false);
        this.gameOverMenu.SetActive(false);

        this.ingameScore.enabled = false;
        // Zero lives hides every life icon.
        UpdateLives(0);
        this.homeButton.SetActive(false);
        // Flipping a hidden view back resets isViewVisible and the view button's icons before the
        // milestone items are hidden.
        if(!this.isViewVisible) ToggleView();
        this.viewButton.SetActive(false);
        this.milestoneTitle.SetActive(false);
        foreach(GameObject g in this.milestoneButtons) {
            g.SetActive(false);
        }
        this.infoScreen.SetActive(false);
        this.tutorialButton.SetActive(false);
        this.settingsScreen.SetActive(false);
        this.leaderboardScreen.SetActive(false);
        SetWarning(false);
        this.startMenu.SetActive(true);
        ScaleGameObject(this.startMenu);
    }

    public void ToggleView() {
        // Each element is flipped on its own, so they stay in step only if they start in the same
        // state.
        this.milestoneTitle.SetActive(!this.milestoneTitle.activeSelf);

        foreach(GameObject g in this.milestoneButtons) {
            g.SetActive(!g.activeSelf);
        }

        ToggleChildren(this.viewButton);
        this.isViewVisible = !this.isViewVisible;
    }

    public void Play() {
        this.startMenu.SetActive(false);
        this.ingameScore.enabled = true;
        
        // The score text, pause button and lives each move to their helper slots as they appear.
        MatchPosition(this.ingameScore.gameObject, this.textX);

        this.pauseButton.SetActive(true);

        MatchPosition(this.pauseButton, this.pauseButtonX);

        this.container.SetActive(true);

        MatchPosition(this.livesContainer, this.tutorialButtonX);

        this.gameManager.StartGame();
        
        // GetInt defaults to 0, so the bin labels show when no game count has been stored yet.
        if(PlayerPrefs.GetInt("GamesPlayed", 0) == 0) {
            foreach(GameObject g in this.containerLabels){ g.SetActive(true); }
        } else {
            foreach(GameObject g in this.containerLabels){ g.SetActive(false); }
        }
    }

    public void Milestones() {
        this.startMenu.SetActive(false);
        this.homeButton.SetActive(true);

        MatchPosition(this.homeButton, this.homeButtonX);

        this.viewButton.SetActive(true);

        MatchPosition(this.viewButton, this.viewButtonX);

        this.milestoneTitle.SetActive(true);

        foreach(GameObject g in this.milestoneButtons) {
            g.SetActive(true);
        }
        ScaleMilestoneButtons();
    }

    public void Leaderboard() {
        // StartCoroutine runs LoadLeaderboard up to its first yield straight away. So the loading
        // text is already on and the upload started before the old entries are cleared.
        StartCoroutine(LoadLeaderboard());

        this.leaderboardManager.ClearLeaderboard();
       
        this.startMenu.SetActive(false);
        this.homeButton.SetActive(true);

        MatchPosition(this.homeButton, this.homeButtonX);

        this.leaderboardScreen.SetActive(true);
        
        ScaleGameObject(this.leaderboardScreen);
        // Selection highlighting is applied as soon as the screen shows; the data arrives later
        // through the coroutine.
        this.leaderboardManager.HighlightSelection();
    }

    private IEnumerator LoadLeaderboard() {
        this.loadingText.SetActive(true);
        // Waits for the score upload to finish, then half a second more, before fetching.
        yield return this.gameManager.UploadScoresCoroutine(0);
        yield return new WaitForSeconds(.5f);
        
        this.leaderboardManager.FetchLeaderboards();
        this.loadingText.SetActive(false);
    }

    public void Settings() {
        this.startMenu.SetActive(false);
        this.homeButton.SetActive(true);

        MatchPosition(this.homeButton, this.homeButtonX);

        this.settingsScreen.SetActive(true);

        ScaleGameObject(this.settingsScreen);
    }

    public void Info() {
        this.startMenu.SetActive(false);
        this.infoScreen.SetActive(true);
        this.homeButton.SetActive(true);
        
        MatchPosition(this.homeButton, this.homeButtonX);

        this.tutorialButton.SetActive(true);

        MatchPosition(this.tutorialButton, this.tutorialButtonX);

        ScaleGameObject(this.infoScreen);
    }

    /// <summary>
    /// Hides the gameplay, HUD and pause menu to show the info screen; the back button takes the
    /// view slot.
    /// </summary>
    public void InfoDuringGame() {
        this.pauseButton.SetActive(false);
        this.container.SetActive(false);
        this.items.SetActive(false);
        this.infoButton.SetActive(false);
        this.pauseMenu.SetActive(false);
        this.ingameScore.enabled = false;
        this.livesContainer.SetActive(false);
        this.backToGameButton.SetActive(true);
        
        MatchPosition(this.backToGameButton, this.viewButtonX);

        this.infoScreen.SetActive(true);
        
        ScaleGameObject(this.infoScreen);
    }

    /// <summary>
    /// Reverses InfoDuringGame and returns to the pause menu; GameManager.Resume is not called
    /// here.
    /// </summary>
    public void BackToGame() {
        this.pauseButton.SetActive(true);

        MatchPosition(this.pauseButton, this.pauseButtonX);

        this.ingameScore.enabled = true;
        this.container.SetActive(true);
        this.items.SetActive(true);
        this.infoButton.SetActive(true);

        MatchPosition(this.infoButton, this.viewButtonX);

        this.pauseMenu.SetActive(true);
        this.livesContainer.SetActive(true);
        this.backToGameButton.SetActive(false);
        this.infoScreen.SetActive(false);
    }

    public void Tutorial() {
        // Loads the scene at build index 1.
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Copies only the helper x positions. The score, lives and pause button also get z = 0, while
    /// the rest keep their z. The lives container shares the tutorial button's slot.
    /// </summary>
    public void MatchXPosition() {
        this.homeButton.transform.position = new Vector3(this.homeButtonX.position.x, this.homeButton.transform.position.y, this.homeButton.transform.position.z);
        this.viewButton.transform.position = new Vector3(this.viewButtonX.position.x, this.viewButton.transform.position.y, this.viewButton.transform.position.z);
        this.infoButton.transform.position = new Vector3(this.viewButtonX.position.x, this.infoButton.transform.position.y, this.infoButton.transform.position.z);
        this.backToGameButton.transform.position = new Vector3(this.viewButtonX.position.x, this.backToGameButton.transform.position.y, this.backToGameButton.transform.position.z);

        this.ingameScore.transform.position = new Vector3(this.textX.position.x, this.ingameScore.transform.position.y, 0f);
        this.livesContainer.transform.position = new Vector3(this.tutorialButtonX.position.x, this.livesContainer.transform.position.y, 0f);
        this.pauseButton.transform.position = new Vector3(this.pauseButtonX.position.x, this.pauseButton.transform.position.y, 0f);
        this.tutorialButton.transform.position = new Vector3(this.tutorialButtonX.position.x, this.tutorialButton.transform.position.y, this.tutorialButton.transform.position.z);
    }

    public void MatchPosition(GameObject gameObject, Transform helpPoint) {
        // Only x changes; y and z are kept.
        gameObject.transform.position = new Vector3(helpPoint.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
    }

    private void ScaleMilestoneButtons() {
        float width = this.canvas.GetComponent<RectTransform>().rect.width;
        float height = this.canvas.GetComponent<RectTransform>().rect.height;
        // Scale grows with canvas width measured against 1080 and is capped at 1.1. For example,
        // width 720 gives 0.667, and width 1440 gives 1.333, which is capped to 1.1.
        float localScale = Mathf.Min(width/1080f, 1.1f);
        float prevY = -1f;

        this.milestoneTitle.transform.localScale = new Vector3(localScale, localScale, 1f);

        foreach(GameObject g in this.milestoneButtons) {
            g.transform.localScale = new Vector3(localScale, localScale, 1f);

            // -1 marks the first button, which keeps its own y and anchors the column.
            if(prevY == -1f) {
                prevY = g.transform.position.y;
                continue;
            }

            float buttonHeight = g.GetComponent<RectTransform>().rect.height;
            // Each later button is placed below the previous one by its scaled height divided by
            // the canvas height, times 28. For example, height 200, scale 1 and canvas height 1920
            // give about 2.92 units.
            g.transform.position = new Vector3(g.transform.position.x, prevY - buttonHeight * localScale / height * 28f, 0f);
            prevY = g.transform.position.y;
        }
    }

    private void ScaleGameObject(GameObject gameObject) {
        float width = this.canvas.GetComponent<RectTransform>().rect.width;

        // Uses the same width-based scale as the milestone buttons; for example, width 540 gives
        // 0.5.
        float localScale = Mathf.Min(width/1080f, 1.1f);

        gameObject.transform.localScale = new Vector3(localScale, localScale, 1f);
    }

    public void MusicButton(GameObject button) {
        // The icon children flip first, then GameManager toggles the actual music setting.
        ToggleChildren(button);
        this.gameManager.ToggleMusic();
    }

    public void SoundEffectsButton(GameObject button) {
        ToggleChildren(button);
        this.gameManager.ToggleSoundEffects();
    }

    public void ToggleChildren(GameObject gameObject) {
        // Iterating a Transform visits only its direct children.
        foreach(Transform child in gameObject.transform) {
            child.gameObject.SetActive(!child.gameObject.activeSelf);
        }
    }

    public void PlayClick() {
        this.audioManager.Play("click");
    }

    public void SetLeaderboardTimeFrameText(string currentTimeFrame) {
        foreach(TextMeshProUGUI t in this.leaderboardTimeFrames) {
            // Spaces are stripped from the label text before matching, so a label "All Time"
            // matches "AllTime". The sorting labels below are compared exactly.
            if(t.text.Replace(" ", "") == currentTimeFrame) {
                // The matching label is underlined and bold; every other label is just bold.
                t.fontStyle = FontStyles.Underline | FontStyles.Bold;
            } else {
                t.fontStyle = FontStyles.Bold;
            }
        }
    }

    public void SetLeaderboardSortingText(string currentSorting) {
        foreach(TextMeshProUGUI t in this.leaderboardSortings) {
            if(t.text == currentSorting) {
                t.fontStyle = FontStyles.Underline | FontStyles.Bold;
            } else {
                t.fontStyle = FontStyles.Bold;
            }
        }
    }

    public void SetWarning(bool active) {
        this.warning.SetActive(active);
    }

    public void UpdateLives(int lives) {
        for(int i = 0 ; i < this.livesArray.Length ; i++){
            // Icons below the lives count are shown and the rest hidden. For example, 2 lives with
            // 3 icons shows indices 0 and 1. A count above the array length shows them all.
            if(i < lives) this.livesArray[i].SetActive(true);
            if(i >= lives) this.livesArray[i].SetActive(false);
        }
    }
}
