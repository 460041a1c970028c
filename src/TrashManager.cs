using System.Collections;
using UnityEngine;

public class TrashManager : MonoBehaviour 
{
    // References
    [Header("Item Prefabs")]
    [SerializeField] private GameObject[] trashPrefabs; // Trash prefabs
    [SerializeField] private GameObject[] powerUpPrefabs;
    [SerializeField] private Transform parent; // Parent object for item hierarchy
    [Header("HelpPoints")]
    [SerializeField] private Transform spawnY;
    [SerializeField] private Transform textX;
    [SerializeField] private Transform pauseButtonX;
    private Transform[] spawnPoints;
    [SerializeField]
    private Transform[] bins;

    [Header("UI")]
    [SerializeField] private GameObject pauseButton;
    [Header("PowrUp")]
    [SerializeField] private GameObject[] powerUpSprites;
    [SerializeField] private float hourglassDuration = 5f;

    // Private variables
    private float currentMaxSpawnRate; // Store current max spawn rate
    private float currentMinSpawnRate; // Store current min spawn rate
    private float currentMovementSpeed; // Store current movement speed
    private GameManager gameManager; // Store gameManager
    private SwitchingHandler switchingHandler;
    private int currentPowerUpIndex = -1; // Store the current active power-up index
    private int lives = 3; // Store lives
    private AudioManager audioManager; // Store audioManager

    // Spawn rate limiters
    private float startMinSpawnRate = 2f;
    private float startMaxSpawnRate = 4f;
    private float startMovementSpeed = 1.5f;
    private float trainingMinSpawnRate = 3.5f;
    private float trainingMaxSpawnRate = 4.5f;
    private float trainingMovementSpeed = 1f;
    private float endMinSpawnRate = 0.4f;
    private float endMaxSpawnRate = 0.5f;
    private float endMovementSpeed = 5f;

    // Methods ##########
    
    // ### Unity ###

    void Awake()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>(); // Store gameManager
        switchingHandler = GameObject.Find("GameManager").GetComponent<SwitchingHandler>();

        // Exactly five spawn points, one per bin; bins must hold at least five transforms or Awake
        // throws.
        spawnPoints = new Transform[5];

        for (int i = 0; i < spawnPoints.Length; i++)
        {
            // Clones of spawnY keep its height and copy each bin's x position.
            spawnPoints[i] = Instantiate(spawnY, new Vector3(bins[i].position.x, spawnY.position.y, 0), Quaternion.identity);
        }

        MatchSpawnPointsX();
    }

    void Start()
    {
        audioManager = AudioManager.instance; // Store AudioManager instance
    }

    void Update()
    {
        // Realigned every frame because bins can move, for example when SwitchingHandler swaps
        // them.
        MatchSpawnPointsX(); // Match spawn points to bin positions
    }

    public float GetMovementSpeed()
    {
        return currentMovementSpeed;
    }

    public IEnumerator SpawnItems()
    {
        currentMaxSpawnRate = startMaxSpawnRate; // Set initial max spawn rate
        currentMinSpawnRate = startMinSpawnRate; // Set initial min spawn rate
        currentMovementSpeed = startMovementSpeed; // Set initial movement speed
        float startTime = Time.time;

        while (true)
        {
            // Track elapsed time
            float elapsedTime = Time.time - startTime;

            // Gradually decrease the minSpawnRate and maxSpawnRate
            UpdateRatesOverTime(elapsedTime);

            // While the hourglass runs, new items spawn at half the speed computed for this tick;
            // the next tick recomputes from the curve, so halving never compounds.
            if (currentPowerUpIndex == 1)
            {
                currentMovementSpeed *= 0.5f;
            }

            // Random spawn position
            int randomIndex = Random.Range(0, spawnPoints.Length); // Get random spawn point index

            // Random.Range with floats includes 1, so the chance is close to, not exactly, 90%.
            if (Random.Range(0f, 1f) < 0.9f) // At 90% chance, spawn trash
            {
                int randomTrashIndex = Random.Range(0, trashPrefabs.Length); // Get random trash index
                Quaternion randomRotation = Quaternion.Euler(0, 0, Random.Range(0, 360)); // Set random rotation
                
                // Create trash object
                GameObject trashObject = Instantiate(trashPrefabs[randomTrashIndex], spawnPoints[randomIndex].position, randomRotation, parent);

                trashObject.GetComponent<Item>().SetMovementSpeed(currentMovementSpeed); // Set movement speed
            }
            else // At 10% chance, spawn power up
            {
                // Roll value between 0 and 1
                float powerUpRoll = Random.Range(0f, 1f);
                int index;

                // Decide power up type
                if (powerUpRoll < 0.6f)
                {
                    index = 0; // Trampoline
                }
                else if (powerUpRoll < 0.9f)
                {
                    index = 1; // Slow items
                }
                else
                {
                    index = 2; // Grabber
                }

                // Create power up object
                GameObject powerUpObject = Instantiate(powerUpPrefabs[index], spawnPoints[randomIndex].position, Quaternion.identity, parent);

                powerUpObject.GetComponent<Item>().SetMovementSpeed(currentMovementSpeed); // Set movement speed
            }

            // Adjust wait time based on the remaining range
            yield return new WaitForSeconds(Random.Range(currentMinSpawnRate, currentMaxSpawnRate));
        }
    }

    private void UpdateRatesOverTime(float elapsedTime)
    {
        // Regular difficulty curve after the first game
        if (PlayerPrefs.GetInt("GamesPlayed", 0) > 0)
        {
            // Spawn delays shrink by 0.5% a second, with floors of 0.4 s and 0.5 s; speed grows by
            // 1% a second, capped at 5. The cap is reached at about ln(5/1.5)/ln(1.01) ≈ 121 s.
            currentMinSpawnRate = Mathf.Max(endMinSpawnRate, startMinSpawnRate * Mathf.Pow(0.995f, elapsedTime));
            currentMaxSpawnRate = Mathf.Max(endMaxSpawnRate, startMaxSpawnRate * Mathf.Pow(0.995f, elapsedTime));
            currentMovementSpeed = Mathf.Min(endMovementSpeed, startMovementSpeed * Mathf.Pow(1.01f, elapsedTime));
        }
        else
        {
            // After the first game the training curve no longer applies: it starts slower and
            // decays by 0.4% a second, with speed growing by 0.8% a second.
            currentMinSpawnRate = Mathf.Max(endMinSpawnRate, trainingMinSpawnRate * Mathf.Pow(0.996f, elapsedTime));
            currentMaxSpawnRate = Mathf.Max(endMaxSpawnRate, trainingMaxSpawnRate * Mathf.Pow(0.996f, elapsedTime));
            currentMovementSpeed = Mathf.Min(endMovementSpeed, trainingMovementSpeed * Mathf.Pow(1.008f, elapsedTime));
        }
    }

    public void StartGame()
    {
        lives = 3; // Set lives
        gameManager.UpdateLives(lives); // Update lives UI
        // Clears any power-up carried over from a stopped game before spawning starts.
        currentPowerUpIndex = -1; // Set index value

        foreach (GameObject powerUpSprite in powerUpSprites)
        {
            powerUpSprite.SetActive(false); // Deactivate current power up sprites
        }

        StartCoroutine(SpawnItems()); // Start spawning items
    }

    public void StopGame(string itemName, string correctBin, bool gameOverScreen = true)
    {
        // Also ends a running Hourglass, so its sprite and index stay until StartGame resets them.
        StopAllCoroutines(); // Stop all coroutines
        audioManager.Stop("ticking"); // Stop the ticking sound of a cut-off Hourglass

        // Destroy all child of items in the game view
        foreach (Transform child in parent)
        {
            Destroy(child.gameObject);
        }

        switchingHandler.Reset(); // Reset bins

        // Show game over screen
        if (gameOverScreen == true)
        {
            itemName = itemName.ToUpper();
            correctBin = correctBin.ToUpper();
            gameManager.GameOver(itemName, correctBin); // Game over
        }
    }

    public void CorrectlySeparated()
    {
        gameManager.Score(); // Increment score
    }

    public void IncorrectlySeparated(string itemName, string correctBin)
    {
        // An active grabber uses up the mistake instead of a life.
        if (currentPowerUpIndex == 2)
        {
            // Play grabber sound
            audioManager.Play("grabber");
            // Deactivate the grabber
            powerUpSprites[currentPowerUpIndex].SetActive(false);
            currentPowerUpIndex = -1;
        }
        else if (lives > 1)
        {
            // Play wrong sound
            audioManager.Play("wrong");
            // Decrease lives
            lives--;
            gameManager.UpdateLives(lives);
        }
        else
        {
            // Game over
            lives--;
            gameManager.UpdateLives(lives);
            StopGame(itemName, correctBin);
        }
    }

    private void MatchSpawnPointsX() // Match spawn points to bin positions
    {
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            spawnPoints[i].position = new Vector3(bins[i].position.x, spawnY.position.y, 0);
        }
    }

    public void ActivatePowerUp(int index)
    {
        // Only one power-up can be active; picking up another while one runs has no effect.
        if (currentPowerUpIndex == -1)
        {
            // Play power up sound
            audioManager.Play("powerUp");

            currentPowerUpIndex = index; // Set power up index

            powerUpSprites[currentPowerUpIndex].SetActive(true); // Activate power up sprite

            if (index == 1) // Hourglass power up
            {
                StartCoroutine(Hourglass()); // Start hourglass power up
            }
        }
    }

    /// <summary>
    /// Checking this uses up the trampoline: a true result clears it, so call it once per bounce.
    /// </summary>
    public bool IsTrampolineActive()
    {
        if (currentPowerUpIndex == 0)
        {
            audioManager.Play("trampoline"); // Play trampoline sound
            powerUpSprites[currentPowerUpIndex].SetActive(false); // Deactivate trampoline sprite
            currentPowerUpIndex = -1; // Reset index value
            return true; // Return true if trampoline is active
        }

        return false; // Return false if trampoline is not active
    }

    private IEnumerator Hourglass() // Slow down movement speed
    {
        audioManager.Play("ticking"); // Play ticking sound

        foreach (Transform child in parent) // Loop through each trash
        {
            // Only items on screen now are slowed; items spawned later get the halved speed from
            // SpawnItems instead.
            child.GetComponent<Item>().UpdateMovementSpeed(0.5f); // Update movement speed
        }

        yield return new WaitForSeconds(hourglassDuration); // Wait for hourglass duration

        // Set movement speed back to default for each trash
        foreach (Transform child in parent)
        {
            // A factor of 2 undoes the earlier 0.5, assuming Item scales its current speed.
            child.GetComponent<Item>().UpdateMovementSpeed(2f);
        }

        audioManager.Stop("ticking"); // Stop ticking sound

        // currentPowerUpIndex is still 1 here because ActivatePowerUp blocks other power-ups while
        // this runs.
        powerUpSprites[currentPowerUpIndex].SetActive(false); // Deactivate hourglass sprite
        currentPowerUpIndex = -1; // Reset index value
    }
}
