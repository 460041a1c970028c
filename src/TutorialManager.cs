using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Drives the scripted tutorial as one coroutine, gating each step on taps, bin selection, pause
/// state, score or power-up state, then loads scene 0.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    [Header("Backgrounds")]
    [SerializeField]
    private GameObject[] backgrounds;
    private int currentBackgroundIndex;

    /// <summary>
    /// Selection gate read by TutorialSwitchingHandler: -1 lets any bin be selected, any other
    /// value allows only that bin index. 6 is used to block all selection since no bin has that
    /// index.
    /// </summary>
    public int containerToSelect = -1;


    private TutorialTrashManager trashManager;
    private TutorialUIManager uiManager;
    
    private AudioManager audioManager;

    private TutorialSwitchingHandler switchingHandler;

    public bool isPaused = false;

    private bool isBackgroundMusicPlaying = false;

    private int currentScore;

    private void Awake()
    {
        // Found by object name, so the scene objects must be called exactly "UIManager" and
        // "TrashManager" or these lookups fail.
        uiManager = GameObject.Find("UIManager").GetComponent<TutorialUIManager>();
        trashManager = GameObject.Find("TrashManager").GetComponent<TutorialTrashManager>();
        switchingHandler = GetComponent<TutorialSwitchingHandler>();
    }

    private void Start()
    {
        //get access to audiomanager
        audioManager = AudioManager.instance;

        //start background music
        StartBackgroundMusic();

        uiManager.UpdateScore(currentScore);

        StartCoroutine(Tutorial());
    }

    #region Background
    public int GetBackgroundIndex()
    {
        return currentBackgroundIndex;
    }


    public void SetBackground(int index)
    {
        backgrounds[currentBackgroundIndex].SetActive(false);
        // The index is clamped only after the old background is hidden, so an out-of-range request
        // shows the nearest valid background instead of throwing.
        index = Mathf.Clamp(index, 0, backgrounds.Length - 1);
        currentBackgroundIndex = index;
        backgrounds[currentBackgroundIndex].SetActive(true);
    }
    #endregion

    #region Gameplay
    public void Pause()
    {
        //pause game
        Time.timeScale = 0f;
        isPaused = true;
    }

    public void Resume()
    {
        //resume game
        Time.timeScale = 1f;

        isPaused = false;
    }

    public void GameOver(string itemName, string correctBin)
    {
        StopBackgroundMusic();

        //play game over sound
        audioManager.Play("gameOver");

        // Only the flag is set here; Time.timeScale is left unchanged, unlike Pause.
        isPaused = true;

        //define ui game over screen text
        string mistakenTrashText = itemName + " DID NOT FALL INTO " + correctBin + " BIN!";
        string scoreText = "SCORE: " + currentScore.ToString();
        // Highscore and total trash both show the current score; no stored highscore is read here.
        string highscoreText = "HIGHSCORE: " + currentScore.ToString();
        string totalTrashText = "TOTAL TRASH: " + currentScore.ToString();
        
        //show game over screen
        uiManager.GameOverScreen(mistakenTrashText, scoreText, highscoreText, totalTrashText);
    }

    public void Score()
    {
        //play score sound
        int randomIndex = Random.Range(1, 21);
        audioManager.Play("impact" + randomIndex.ToString());

        //increase current score
        currentScore++;

        //update score
        uiManager.UpdateScore(currentScore);
    }

    public void StartGame()
    {
        //start background music
        StartBackgroundMusic();

        //reset score
        currentScore = 0;

        //update score
        uiManager.UpdateScore(currentScore);

        //start trash manager
        trashManager.StartGame();
    }

    public void StopGame()
    {
        //stop trash manager
        trashManager.StopGame("null", "null", false);
    }
    #endregion

    #region Audio
    public void StartBackgroundMusic()
    {
        // Guards against starting the music track twice when Start and StartGame both call this.
        if (isBackgroundMusicPlaying == false)
        {
            isBackgroundMusicPlaying = true;
            audioManager.Play("BackgroundMusic");
        }
    }

    public void StopBackgroundMusic()
    {
        isBackgroundMusicPlaying = false;
        audioManager.Stop("BackgroundMusic");
    }

    public void ToggleMusic()
    {
        //toggle music on or off
        audioManager.MuteMusic();
    }

    public void ToggleSoundEffects()
    {
        //toggle sound effects on or off
        audioManager.MuteSoundEffects();
    }
    #endregion

    #region Tutorial
    /// <summary>
    /// Step order matters: each WaitUntil relies on state set by the previous step, for example the
    /// score checks expect exactly 1, 2 and 3 points in sequence.
    /// </summary>
    public IEnumerator Tutorial()
    {
        //block container selection
        containerToSelect = 6;
        
        //set tutorial text
        uiManager.SetTutorialTextActive(true, "center");
        uiManager.SetTutorialText("Welcome to the tutorial! \n Tap to continue.", "center");
        

        //wait for player to click
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        //set tutorial text
        uiManager.SetTutorialText("Your goal is to separate the trash by placing the correct bin below. \n Tap to continue.", "center");
        
        // Short delay so the tap that advanced the previous text is not read again by the next
        // GetMouseButtonDown wait.
        yield return new WaitForSeconds(0.1f);
        
        //wait for player to click
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        //set tutorial text
        uiManager.SetTutorialText("The items drop from the top, for example a carton!", "center");
        
        //instantiate carton
        Item carton = trashManager.InstantiateTrash(2, 2);
        // The carton is frozen after 4 seconds so it hovers while the player switches bins.
        carton.SetMovementSpeed(1.5f);
        
        //wait
        yield return new WaitForSeconds(4f);
        
        carton.UpdateMovementSpeed(0f);
        //set tutorial text
        uiManager.SetTutorialText("The items drop from the top, for example a carton! \n Tap to continue.", "center");
        
        //wait for player to click
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        //set tutorial text
        uiManager.SetTutorialText("To ensure that the carton lands in the correct bin, you have to switch the bins so that the Recycling bin is below the carton! Let's try it. \n Tap to continue.", "center");
        
        yield return new WaitForSeconds(0.1f);
        
        //wait for player to click
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        
        yield return new WaitForSeconds(0.1f);

        //show dimming
        uiManager.ToggleDimming();
        
        //highlight container 1
        HighlightContainer(0);
        
        //set tutorial text
        uiManager.SetTutorialText("Select the Recycling bin by tapping on it. \n Select to continue.", "center");
        
        //wait for player to select
        yield return new WaitUntil(() => containerToSelect == -1);
        
        //highlight container 2
        HighlightContainer(2);
        
        //set tutorial text
        uiManager.SetTutorialText("Great! Now select the Compost bin by tapping on it. If you select two bins, they will switch places. \n Select to continue.", "center");
        
        //wait for player to select
        yield return new WaitUntil(() => containerToSelect == -1);

        //block container selection
        containerToSelect = 6;
        
        //unshow dimming
        uiManager.ToggleDimming();

        //set tutorial text
        uiManager.SetTutorialText("Good job! Now, the carton will land in the correct bin.", "center");

        carton.SetMovementSpeed(1.5f);

        //wait for score
        yield return new WaitUntil(() => currentScore == 1);

        //set tutorial text
        uiManager.SetTutorialText("You scored! \n Let's try another item. \n Tap to continue.", "center");
        
        yield return new WaitForSeconds(0.1f);

        //wait for player to click
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        //instantiate rubberduck
        Item duck = trashManager.InstantiateTrash(45, 4);
        duck.SetMovementSpeed(2f);

        //wait
        yield return new WaitForSeconds(2.5f);
        duck.UpdateMovementSpeed(0f);

        //set tutorial text
        uiManager.SetTutorialText("Oh wait, what's that? Let's have a look at the overview. We can access it via the pause menu. \n Tap on pause to continue.", "center");

        //wait for player to pause
        yield return new WaitUntil(() => isPaused);

        uiManager.SetTutorialTextActive(false, "center");
        
        uiManager.SetTutorialTextActive(true, "top");

        uiManager.SetTutorialText("And now press the overview button, at the corner in the bottom. \n Tap it to continue.", "top");
        
        //wait for player to open overview
        yield return new WaitUntil(() => uiManager.IsOverviewActive());

        uiManager.SetTutorialTextActive(false, "top");
        
        uiManager.SetTutorialTextActive(true, "bottom");

        uiManager.SetTutorialText("Here we have an overview of the different items and where they belong. When you are ready, return to the game.", "bottom");
        
        //wait for player to close overview
        yield return new WaitUntil(() => uiManager.IsOverviewActive() == false);
        
        uiManager.SetTutorialTextActive(false, "bottom");
        
        //wait for player to unpause
        yield return new WaitUntil(() => isPaused == false);

        //allow selecting any container
        containerToSelect = -1;
        
        uiManager.SetTutorialTextActive(true, "center");
        
        //set tutorial text
        uiManager.SetTutorialText("Now switch the proper bin below the item. \n Switch the bins to continue.", "center");
        
        //wait for the correct bin to be below the rubber duck
        yield return new WaitUntil(() => Mathf.Abs(duck.transform.position.x - switchingHandler.GetContainerPosition(0).x) < 0.1f);
        
        //block container selection
        containerToSelect = 6;
        
        duck.SetMovementSpeed(2f);
        
        //wait for score
        yield return new WaitUntil(() => currentScore == 2);

        //set tutorial text
        uiManager.SetTutorialText("You scored again! \n Let's have a look at Power-Ups now. \n Tap to continue.", "center");
        
        //wait for player to click
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        //set tutorial text
        uiManager.SetTutorialText("There are three different helpful Power-Ups. You can collect one at a time by catching it with the basket. \n Tap to continue.", "center");
        
        yield return new WaitForSeconds(0.1f);

        //wait for player to click
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        //allow selecting any container
        containerToSelect = -1;
        
        //set tutorial text
        uiManager.SetTutorialText("The first Power-Up is the Trampoline. Catch it with the basket and try it out!", "center");
        
        //instantiate trampoline
        Item trampoline = trashManager.InstantiatePowerUp(0, 2);
        trampoline.SetMovementSpeed(1.5f);

        //wait
        yield return new WaitForSeconds(4f);
        trampoline.SetMovementSpeed(0f);
        
        //wait for basket to be under trampoline
        yield return new WaitUntil(() => Mathf.Abs(trampoline.transform.position.x - switchingHandler.GetContainerPosition(4).x) < 0.1f);
        
        //block container selection
        containerToSelect = 6;
        
        trampoline.SetMovementSpeed(1.5f);
        
        //wait for basket to catch trampoline
        yield return new WaitUntil(() => trashManager.GetCurrentPowerUpIndex() == 0);
        
        //set tutorial text
        uiManager.SetTutorialText("Great! Now the trampoline is active. If an item lands on the basket while the trampoline is active, it will bounce. \n Tap to continue.", "center");
        
        yield return new WaitForSeconds(0.1f);
        
        //wait for player to click
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        //set tutorial text
        uiManager.SetTutorialText("Great! Now the trampoline is active. If an item lands on the basket while the trampoline is active, it will bounce.", "center");

        //instantiate rubberduck
        duck = trashManager.InstantiateTrash(44, 4);
        duck.SetMovementSpeed(2f);
        
        //wait for trampoline to be used
        yield return new WaitUntil(() => trashManager.GetCurrentPowerUpIndex() == -1);
        
        //set tutorial text
        uiManager.SetTutorialText("Let's quickly catch the rubberduck with the correct bin!", "center");
        
        containerToSelect = -1;

        yield return new WaitForSeconds(0.1f);

        // Waits for the bounce to end before freezing the duck, so it stops mid-air rather than
        // during the rebound.
        yield return new WaitUntil(() => duck.IsRebounce() == false);
        
        duck.SetMovementSpeed(0f);
        
        //wait for correct bin to be under duck
        yield return new WaitUntil(() => Mathf.Abs(duck.transform.position.x - switchingHandler.GetContainerPosition(3).x) < 0.1f);
        
        //block container selection
        containerToSelect = 6;
        
        duck.SetMovementSpeed(2f);
        
        //wait for score
        yield return new WaitUntil(() => currentScore == 3);

        //set tutorial text
        uiManager.SetTutorialText("Nice! \n The next Power-Up is the hourglass, it slows all items for a few seconds. \n Tap to continue.", "center");
        
        yield return new WaitForSeconds(0.1f);
        
        //wait for player to click
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        //set tutorial text
        uiManager.SetTutorialText("Catch the hourglass with the basket to activate it.", "center");
        
        containerToSelect = -1;

        //instantiate hourglass
        Item hourglass = trashManager.InstantiatePowerUp(1, 2);
        hourglass.SetMovementSpeed(2f);

        //wait
        yield return new WaitForSeconds(3.5f);
        
        //instantiate carton
        Item secondCarton = trashManager.InstantiateTrash(2, 3);
        secondCarton.SetMovementSpeed(2f);
        
        // After 0.8 seconds both items are frozen together so the player can line up the basket.
        yield return new WaitForSeconds(0.8f);

        hourglass.SetMovementSpeed(0f);
        
        secondCarton.SetMovementSpeed(0f);
        
        //wait for basket to be under hourglass
        yield return new WaitUntil(() => Mathf.Abs(hourglass.transform.position.x - switchingHandler.GetContainerPosition(4).x) < 0.1f);
        
        //block container selection
        containerToSelect = 6;
        
        hourglass.SetMovementSpeed(2f);
        secondCarton.SetMovementSpeed(2f);
        
        //instantiate compost trash
        Item compost = trashManager.InstantiateTrash(33, 1);
        compost.SetMovementSpeed(2f);
        
        yield return new WaitForSeconds(0.9f);
        
        //instantiate recycling trash
        Item recycling = trashManager.InstantiateTrash(29, 2);
        recycling.SetMovementSpeed(1f);

        //wait for basket to catch hourglass
        yield return new WaitUntil(() => trashManager.GetCurrentPowerUpIndex() == 1);
        
        //set tutorial text
        uiManager.SetTutorialText("Great! Now all items will move slower for a few seconds.", "center");

        //wait for hourglass to disappear
        yield return new WaitUntil(() => trashManager.GetCurrentPowerUpIndex() == -1);

        // Clears leftover items before the grabber step so none of them can end the game.
        trashManager.DeleteAllItems();

        //set tutorial text
        uiManager.SetTutorialText("The last Power-Up is the Grabber. It stays in the basket until a trash item drops into a wrong bin, then grabs that item to sort it properly. Something like an extra chance! \n Tap to continue.", "center");

        //wait for player to click
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        //set tutorial text
        uiManager.SetTutorialText("Catch the Grabber with the basket to activate it.", "center");
        
        containerToSelect = -1;
        
        //instantiate grabber
        Item grabber = trashManager.InstantiatePowerUp(2, 2);
        grabber.SetMovementSpeed(2f);
        
        //wait
        yield return new WaitForSeconds(4f);

        grabber.SetMovementSpeed(0f);
        
        //wait for basket to be under grabber
        yield return new WaitUntil(() => Mathf.Abs(grabber.transform.position.x - switchingHandler.GetContainerPosition(4).x) < 0.1f);
        
        //block container selection
        containerToSelect = 6;

        grabber.SetMovementSpeed(2f);
        
        //wait for basket to catch grabber
        yield return new WaitUntil(() => trashManager.GetCurrentPowerUpIndex() == 2);
        
        //set tutorial text
        uiManager.SetTutorialText("Great! Now the Grabber is active. If an item lands in the wrong bin, the Grabber will catch it and sort it properly.", "center");

        //instantiate schere
        Item schere = trashManager.InstantiateTrash(47, 3);
        schere.SetMovementSpeed(2f);
        
        //wait for schere to be sorted
        yield return new WaitUntil(() => trashManager.GetCurrentPowerUpIndex() == -1);

        //set tutorial text
        uiManager.SetTutorialText("Amazing, now you are ready to make the world a bit better! \n Tap to complete tutorial.", "center");
        
        //wait for player to click
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        
        LoadMainScene();
    }

    private void HighlightContainer(int containerIndex)
    {
        // Sets the selection gate before highlighting so only this bin can be tapped next.
        containerToSelect = containerIndex;
        switchingHandler.HighlightContainer(containerIndex);
    }
    
    public void LoadMainScene()
    {
        // Loads by build index 0, so the main scene must stay first in the build settings.
        SceneManager.LoadScene(0);
    }
    #endregion

}
