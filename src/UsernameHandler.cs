using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///  Handles account functionality, such as storing the username, changing it, and posting it to the cloud.
/// </summary>
public class UsernameHandler : MonoBehaviour
{
    // UI Elements
    [Header("Username")]
    [SerializeField] private TMP_InputField usernameInputField;

    // Adjectives and nouns for random username generation system
    private static List<string> adjectives = new()
    {
        "Eco", "Green", "Clean", "Recycle", "Compost", "Pure", "Earth", "Bio", "Fresh", "Solar", "Safe", "ZeroWaste", "Ocean", "Trash", "Nature"
    };
    private static List<string> nouns = new()
    {
        "Hero", "Guard", "Saver", "Tamer", "Ranger", "Champ", "Ninja", "Keeper", "Eagle", "Wizard", "Knight", "Falcon", "Crafter", "Patrol", "Shield"
    };

    void Awake()
    {
        // Do nothing
    }

    // Start is called before the first frame update
    void Start()
    {
        /// PlayerPrefs
        // Change username PlayerPref status: 0 means not updated, 1 means updated.
        if (!PlayerPrefs.HasKey("ChangeUsername"))
        {
            PlayerPrefs.SetInt("ChangeUsername", 0);
        }

        // Username
        if (!PlayerPrefs.HasKey("Username"))
        {
            string username = GenerateUsername();
            PlayerPrefs.SetString("Username", username);
            // A new install gets a random name and posts it straight away; if sign-in has not
            // finished yet, the name stays flagged as pending.
            PostUsername();
        }
        PlayerPrefs.Save();


        // Username
        // Add listener for when input field loses focus, so player can post new username.
        usernameInputField.onEndEdit.AddListener(x => ChangeUsername(usernameInputField.text));
        usernameInputField.text = PlayerPrefs.GetString("Username");
    }

    /// <summary>
    /// Generate a username based on a combination of an adjective, a noun, and two random
    /// digits (eg. AdjectiveNoun09).
    /// </summary>
    /// <returns>an Adjective, Noun, and two random digits (string)</returns>
    public static string GenerateUsername()
    {
        System.Random rand = new();
        string adjective = adjectives[rand.Next(adjectives.Count)];
        string noun = nouns[rand.Next(nouns.Count)];
        // Two digits from 00 to 99 give 15 × 15 × 100 = 22,500 possible names, so two players can
        // end up with the same one.
        string digit1 = rand.Next(0, 10).ToString();
        string digit2 = rand.Next(0, 10).ToString();
        return adjective + noun + digit1 + digit2;
    }

    // Get if username has been updated (whether saving to cloud has been successful)
    public bool IsUsernameUpdated()
    {
        // A value of 1 means a username still has to be posted. PostUsername sets it on error or
        // when there is no player ID, and clears it only on success.
        if (PlayerPrefs.GetInt("ChangeUsername") == 1)
            return true;
        else
            return false;
    }

    // Update username PlayerPref
    public void SetUsernameUpdated(bool updated)
    {
        if (updated)
            PlayerPrefs.SetInt("ChangeUsername", 1);
        else
            PlayerPrefs.SetInt("ChangeUsername", 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Change stored username.
    /// </summary>
    public void ChangeUsername(string newUsername)
    {
        // Rejects empty input, spaces, symbols and non-ASCII letters. The check runs before
        // trimming, so the trimmed name is alphanumeric too.
        if (System.Text.RegularExpressions.Regex.IsMatch(newUsername, "^[a-zA-Z0-9]+$")) // do not accept non-alphanumeric names.
        {
            // Limit names to 20 characters
            if (newUsername.Length > 20)
            {
                // Truncates to 20 before the minimum length check; a 25-character name keeps its
                // first 20 characters.
                newUsername = newUsername.Substring(0, 20);
            }
            // Username must be greater or equal to 3 characters
            if (newUsername.Length >= 3)
            {
                PlayerPrefs.SetString("Username", newUsername);
                PlayerPrefs.Save();
                SetUsernameUpdated(true);
                PostUsername();
            }
            else
            {
                // Puts the stored name back in the field so it never shows a rejected name.
                usernameInputField.text = PlayerPrefs.GetString("Username"); // revert username if fails to set
            }
        }
        else
        {
            usernameInputField.text = PlayerPrefs.GetString("Username"); // revert username if fails to set
        }
    }

    /// <summary>
    /// Post username to cloud.
    /// </summary>
    public void PostUsername()
    {
        string username = PlayerPrefs.GetString("Username");
        string playerID = UnityAuthentication.GetPlayerID();

        if (string.IsNullOrEmpty(playerID))  // Retry when no saved playerID.
        {
            // Flagged as pending so a post can be tried again once sign-in has saved a player ID.
            SetUsernameUpdated(true);  // Retry later if null
            return;
        }

        string jsonData = JsonUtility.ToJson(new UsernameData { PlayerID = playerID, Username = username });
        string url = "https://leaderboard-api.example/api/UpdatePlayerUsername?" + "code=YOUR_FUNCTION_KEY";

        WebRequests.PostJson(url, jsonData, (error) =>
        {
            Debug.LogError("Error: " + error); // API Error
            SetUsernameUpdated(true);
        }, (response) =>
        {
            SetUsernameUpdated(false);  // Success
            return;
        });
    }
}
