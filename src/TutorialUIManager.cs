/*
 * Drives the tutorial scene's interface. TutorialManager calls the text and dimming methods, and
 * the buttons that Scenes builds call Pause, Resume, Restart, Home and the sound handlers. Each of
 * these shows or hides serialized objects and then passes control to the TutorialManager, which
 * Awake finds by object name. Start reads AudioManager.instance, which PlayClick and the mute
 * checks need afterwards. The methods come in pairs that undo each other: Pause and Resume, and
 * InfoDuringGame and BackToGame.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// The tutorial's counterpart of UIManager: shows the tutorial texts, the dimming, the score, the
/// pause menu with its overview and the game over screen.
/// </summary>
public class TutorialUIManager : MonoBehaviour {

    [Header("Tutorial")]
    [SerializeField] private TextMeshProUGUI centerText;
    [SerializeField] private TextMeshProUGUI topText;
    [SerializeField] private TextMeshProUGUI bottomText;
    /// <summary>
    /// Kept apart from dimm: dimming is flipped only by ToggleDimming for tutorial steps, and dimm
    /// only by the pause and game over paths.
    /// </summary>
    [SerializeField] private GameObject dimming;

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
    [SerializeField] private GameObject items;
    /// <summary>
    /// This opens the overview, so Pause shows it and Resume hides it.
    /// </summary>
    [SerializeField] private GameObject infoButton;
    [SerializeField] private GameObject backToGameButton;
    [SerializeField] private GameObject overview;
    /// <summary>
    /// Every button in each array is flipped together, so the settings and pause copies show the
    /// same state.
    /// </summary>
    [SerializeField] private GameObject[] musicButtons;
    [SerializeField] private GameObject[] soundEffectsButtons;

    private TutorialManager tutorialManager;
    private AudioManager audioManager;

    /// <summary>
    /// The scene must hold an object named exactly "TutorialManager" with that component, or the
    /// lookup fails here.
    /// </summary>
    private void Awake() {
        this.tutorialManager = GameObject.Find("TutorialManager").GetComponent<TutorialManager>();
    }

    private void Start() {
        // The Scenes builders give each sound button an active On child and an inactive Muted
        // child. A single flip of each button's children therefore gives the muted layout.
        this.audioManager = AudioManager.instance;

        // As in UIManager, the buttons start in their unmuted layout.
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

    /// <summary>
    /// Any other value, including null, falls through to the centre text.
    /// </summary>
    private TextMeshProUGUI GetTutorialText(string position) {
        switch(position) {
            case "top":
                return this.topText;
            case "bottom":
                return this.bottomText;
            default:
                return this.centerText;
        }
    }

    public void SetTutorialTextActive(bool active, string position) {
        GetTutorialText(position).gameObject.SetActive(active);
    }

    public void SetTutorialText(string text, string position) {
        GetTutorialText(position).text = text;
    }

    /// <summary>
    /// Flips from the current activeSelf, so two calls restore the starting state.
    /// </summary>
    public void ToggleDimming() {
        this.dimming.SetActive(!this.dimming.activeSelf);
    }

    public bool IsOverviewActive() {
        return this.overview.activeSelf;
    }

    public void Pause() {
        this.pauseMenu.SetActive(true);
        this.dimm.SetActive(true);
        this.pauseButton.SetActive(false);
        this.infoButton.SetActive(true);

        this.tutorialManager.Pause();
    }

    public void Resume() {
        this.pauseMenu.SetActive(false);
        this.dimm.SetActive(false);
        this.pauseButton.SetActive(true);
        this.infoButton.SetActive(false);

        this.tutorialManager.Resume();
    }

    /// <summary>
    /// The pause menu is left as it was. Restart later calls Resume to reset the pause button, dimm
    /// and info button.
    /// </summary>
    public void GameOverScreen(string message, string score, string highscore, string totalScore) {
        this.pauseButton.SetActive(false);
        this.dimm.SetActive(true);
        this.gameOverMenu.SetActive(true);

        this.messageText.text = message;
        this.scoreText.text = score;
        this.highScoreText.text = highscore;
        this.totalScoreText.text = totalScore;
    }

    public void UpdateScore(int score) {
        this.ingameScore.text = score.ToString();
    }

    /// <summary>
    /// Resume comes before StartGame, so TutorialManager is unpaused and the in-play buttons are
    /// back before a new run begins.
    /// </summary>
    public void Restart() {
        this.gameOverMenu.SetActive(false);

        Resume();
        this.tutorialManager.StartGame();
    }

    /// <summary>
    /// The game is stopped and unpaused before the main scene loads, so it is not left in its
    /// paused state.
    /// </summary>
    public void Home() {
        this.tutorialManager.StopGame();
        this.tutorialManager.Resume();
        this.tutorialManager.LoadMainScene();
    }

    /// <summary>
    /// Opens the overview from the pause menu by hiding everything in play; BackToGame undoes
    /// exactly these steps.
    /// </summary>
    public void InfoDuringGame() {
        this.pauseButton.SetActive(false);
        this.container.SetActive(false);
        this.items.SetActive(false);
        this.infoButton.SetActive(false);
        this.pauseMenu.SetActive(false);
        this.ingameScore.enabled = false;
        this.backToGameButton.SetActive(true);
        this.overview.SetActive(true);
    }

    /// <summary>
    /// Returns to the paused state rather than to play: the pause menu and info button come back,
    /// and pauseButton stays hidden, as InfoDuringGame left it.
    /// </summary>
    public void BackToGame() {
        this.ingameScore.enabled = true;
        this.container.SetActive(true);
        this.items.SetActive(true);
        this.infoButton.SetActive(true);
        this.pauseMenu.SetActive(true);
        this.backToGameButton.SetActive(false);
        this.overview.SetActive(false);
    }

    /// <summary>
    /// The icons are flipped before TutorialManager is told, and each call flips both, so icon and
    /// audio state stay in step.
    /// </summary>
    public void MusicButton(GameObject button) {
        ToggleChildren(button);
        this.tutorialManager.ToggleMusic();
    }

    public void SoundEffectsButton(GameObject button) {
        ToggleChildren(button);
        this.tutorialManager.ToggleSoundEffects();
    }

    /// <summary>
    /// Flips each child's own active flag. On and Muted, which start in opposite states, therefore
    /// swap.
    /// </summary>
    public void ToggleChildren(GameObject gameObject) {
        foreach(Transform child in gameObject.transform) {
            child.gameObject.SetActive(!child.gameObject.activeSelf);
        }
    }

    public void PlayClick() {
        this.audioManager.Play("click");
    }
}
