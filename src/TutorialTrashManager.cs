using System.Collections;
using UnityEngine;

/// <summary>
/// Spawns items over bins, tracks the one held power-up (-1 none, 0 trampoline, 1 hourglass, 2
/// grabber) and reports sorting results.
/// </summary>
public class TutorialTrashManager : MonoBehaviour
{
    // Points where the trash spawns
    [Header("HelpPoints")]
    [SerializeField]
    private Transform spawnY;
    [SerializeField]
    private Transform textX;
    [SerializeField]
    private Transform pauseButtonX;
    private Transform[] spawnPoints;
    [SerializeField]
    private Transform[] bins;

    // Array of prefabs for different types of trash
    [Header("Item Prefabs")]
    [SerializeField]
    private GameObject[] trashPrefabs;
    [SerializeField]
    private GameObject[] powerUpPrefabs;

    // UI element to display the trash
    [SerializeField]
    private Transform parent;

    // Buttons in the UI
    [Header("UI")]
    [SerializeField]
    private GameObject pauseButton;

    // Items for the powerups
    [Header("PowrUp")]
    [SerializeField]
    private GameObject[] powerUpSprites;
    [SerializeField] float hourglassDuration = 5f;
    private int currentPowerUpIndex = -1;

    // Spawn rates and movement speed
    private float currentMaxSpawnRate;
    private float currentMinSpawnRate;
    private float currentMovementSpeed;
    private float startMinSpawnRate = 2f;
    private float startMaxSpawnRate = 4f;
    private float startMovementSpeed = 1.5f;
    private float endMinSpawnRate = 0.4f;
    private float endMaxSpawnRate = 0.5f;
    private float endMovementSpeed = 5f;

    private TutorialManager tutorialManager;
    private TutorialSwitchingHandler switchingHandler;

    private AudioManager audioManager;

    private void Awake()
    {
        // Get the Game Manager component
        tutorialManager = GameObject.Find("TutorialManager").GetComponent<TutorialManager>();
        switchingHandler = GameObject.Find("TutorialManager").GetComponent<TutorialSwitchingHandler>();

        //create spawn points
        spawnPoints = new Transform[5];
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            // Needs at least five bins assigned; one spawn point is created per bin index 0 to 4.
            spawnPoints[i] = Instantiate(spawnY, new Vector3(bins[i].position.x, spawnY.position.y, 0), Quaternion.identity);
        }

        MatchSpawnPointsX();
    }

    private void Start()
    {
        //get access to audiomanager
        audioManager = AudioManager.instance;
    }

    // Update is called once per frame
    void Update()
    {
        // Re-aligned each frame because swapping bins moves them, and spawn points must stay above
        // their bins.
        MatchSpawnPointsX();
    }

    public float GetMovementSpeed()
    {
        return currentMovementSpeed;
    }

    // Coroutine to start spawning trash
    public IEnumerator SpawnItems()
    {
        // Reset spawn rate and movement speed
        currentMaxSpawnRate = startMaxSpawnRate;
        currentMinSpawnRate = startMinSpawnRate;
        currentMovementSpeed = startMovementSpeed;

        float startTime = Time.time;

        while (true)
        {
            float elapsedTime = Time.time - startTime;

            // Update spawn rate and movement speed based on elapsed time
            UpdateRatesOverTime(elapsedTime);

            if (currentPowerUpIndex == 1)
            {
                // Halved after UpdateRatesOverTime, so the slowdown applies only to items spawned
                // while the hourglass is held.
                currentMovementSpeed *= 0.5f;
            }

            // Select a random spawn point from the array
            int spawnPositionIndex = Random.Range(0, spawnPoints.Length);

            // Randomly select a trash prefab
            if (Random.Range(0f, 1f) < 0.9f)
            {
                int randomlySelectedTrash = Random.Range(0, trashPrefabs.Length);

                Quaternion randomOrientation = Quaternion.Euler(0f, 0f, Random.Range(0, 360));

                GameObject trash = Instantiate(trashPrefabs[randomlySelectedTrash], spawnPoints[spawnPositionIndex].position, randomOrientation, parent);

                trash.GetComponent<Item>().SetMovementSpeed(currentMovementSpeed);
            }
            else
            {
                //randomly select powerup: 60% trampoline, 30% hourglass, 10% grabber
                int randomPowerUpIndex;
                float randomPowerUpDecider = Random.Range(0f, 1f);
                if (randomPowerUpDecider < 0.6f)
                {
                    randomPowerUpIndex = 0;
                }
                else if (randomPowerUpDecider < 0.9f)
                {
                    randomPowerUpIndex = 1;
                }
                else
                {
                    randomPowerUpIndex = 2;
                }

                GameObject powerUp = Instantiate(powerUpPrefabs[randomPowerUpIndex], spawnPoints[spawnPositionIndex].position, Quaternion.identity, parent);
                powerUp.GetComponent<Item>().SetMovementSpeed(currentMovementSpeed);
            }

            // Wait for a random amount of time before spawning the next trash
            yield return new WaitForSeconds(Random.Range(currentMinSpawnRate, currentMaxSpawnRate));
        }
    }

    // Function to update spawn rate and movement speed based on elapsed time
    private void UpdateRatesOverTime(float elapsedTime)
    {
        // Intervals shrink by 0.5% per second; for example the minimum interval is 2 at start and
        // about 1.21 after 100 seconds, floored at 0.4.
        currentMinSpawnRate = Mathf.Max(endMinSpawnRate, startMinSpawnRate * Mathf.Pow(0.995f, elapsedTime));
        currentMaxSpawnRate = Mathf.Max(endMaxSpawnRate, startMaxSpawnRate * Mathf.Pow(0.995f, elapsedTime));

        // Speed grows by 1% per second; 1.5 reaches the cap of 5 after about 121 seconds.
        currentMovementSpeed = Mathf.Min(endMovementSpeed, startMovementSpeed * Mathf.Pow(1.01f, elapsedTime));
    }

    // Function to start the game
    public void StartGame()
    {
        currentPowerUpIndex = -1;
        //hide powerup sprites
        foreach (GameObject powerUpSprite in powerUpSprites)
        {
            powerUpSprite.SetActive(false);
        }
        // Start the trash spawning coroutine
        StartCoroutine(SpawnItems());
    }
    // Function to stop the game
    public void StopGame(string itemName, string correctBin, bool gameOverScreen = true)
    {
        // Stop the trash spawning coroutine, and the ticking of an hourglass it cuts off
        StopAllCoroutines();
        audioManager.Stop("ticking");

        // Destroy trash objects belonging to the current game instance
        foreach (Transform child in parent)
        {
            // Destroy is deferred to the end of the frame, so iterating the children while
            // destroying them is fine here.
            Destroy(child.gameObject);
        }

        switchingHandler.Reset();

        // Activate game over screen if specified
        if (gameOverScreen)
        {
            itemName = itemName.ToUpper();
            correctBin = correctBin.ToUpper();

            tutorialManager.GameOver(itemName, correctBin);
        }
    }

    public void CorrectlySeparated()
    {
        tutorialManager.Score();
    }

    public void IncorrectlySeparated(string itemName, string correctBin)
    {
        // The grabber absorbs one wrong sort instead of ending the game, then is consumed.
        if (currentPowerUpIndex == 2)
        {
            audioManager.Play("grabber");

            powerUpSprites[currentPowerUpIndex].SetActive(false);
            currentPowerUpIndex = -1;
        }
        else
        {
            StopGame(itemName, correctBin);
        }
    }

    private void MatchSpawnPointsX()
    {
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            spawnPoints[i].position = new Vector3(bins[i].position.x, spawnY.position.y, 0);
        }
    }

    public void ActivatePowerUp(int index)
    {
        // Only one power-up can be held; catching another while one is active does nothing.
        if (currentPowerUpIndex == -1)
        {
            audioManager.Play("powerUp");

            currentPowerUpIndex = index;
            powerUpSprites[currentPowerUpIndex].SetActive(true);

            if (index == 1)
            {
                StartCoroutine(Hourglass());
            }
        }
    }

    /// <summary>
    /// Querying this consumes the trampoline, so a true result must be acted on by the caller.
    /// </summary>
    public bool IsTrampolineActive()
    {
        if (currentPowerUpIndex == 0)
        {
            audioManager.Play("trampoline");

            powerUpSprites[currentPowerUpIndex].SetActive(false);
            currentPowerUpIndex = -1;
            return true;
        }
        return false;
    }

    private IEnumerator Hourglass()
    {
        audioManager.Play("ticking");
        //slow down all items
        foreach (Transform child in parent)
        {
            child.GetComponent<Item>().UpdateMovementSpeed(0.5f);
        }

        // Items spawned during this wait are not slowed by this loop.
        yield return new WaitForSeconds(hourglassDuration);

        //resume all items with buildin acceleration
        foreach (Transform child in parent)
        {
            child.GetComponent<Item>().UpdateMovementSpeed(2f);
        }

        audioManager.Stop("ticking");

        //hide powerup sprite
        powerUpSprites[currentPowerUpIndex].SetActive(false);

        //reset powerup index
        currentPowerUpIndex = -1;
    }

    public Item InstantiateTrash(int index, int spawnPointIndex)
    {
        //instantiate trash
        GameObject trash = Instantiate(trashPrefabs[index], spawnPoints[spawnPointIndex].position, Quaternion.identity, parent);

        Item item = trash.GetComponent<Item>();

        // Uses the current spawn speed, which stays 0 until SpawnItems has run, so tutorial
        // callers set speed right after.
        item.SetMovementSpeed(currentMovementSpeed);

        return item;
    }

    public Item InstantiatePowerUp(int index, int spawnPointIndex)
    {
        //instantiate powerup
        GameObject powerUp = Instantiate(powerUpPrefabs[index], spawnPoints[spawnPointIndex].position, Quaternion.identity, parent);

        Item powerUpItem = powerUp.GetComponent<Item>();

        powerUpItem.SetMovementSpeed(currentMovementSpeed);

        return powerUpItem;
    }

    public int GetCurrentPowerUpIndex()
    {
        return currentPowerUpIndex;
    }

    public void DeleteAllItems()
    {
        // Destroy trash objects belonging to the current game instance
        foreach (Transform child in parent)
        {
            Destroy(child.gameObject);
        }
    }
}
