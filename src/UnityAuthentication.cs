using System.Collections;
using UnityEngine;
using Unity.Services.Core;
using Unity.Services.Authentication;

public class UnityAuthentication : MonoBehaviour
{
    private const string PlayerIDKey = "PlayerID";
    private const int RetryDelay = 5; // Delay between retries in seconds

    void Awake()
    {
        StartCoroutine(InitializeAndSignIn());
    }

    /// <summary>
    /// Retries without limit, every RetryDelay seconds, until signed in. The player ID is saved
    /// only after that, so GetPlayerID returns an empty string until the first successful sign-in.
    /// </summary>
    private IEnumerator InitializeAndSignIn()
    {        
        // Initialize authentication
        var initializeTask = UnityServices.InitializeAsync();

        while (!initializeTask.IsCompleted)
        {
            yield return null; // Wait until the services are initialized
        }

        // Loop until the player is successfully signed in
        while (!AuthenticationService.Instance.IsSignedIn)
        {
            yield return SignIn(); // Attempt to sign in

            if (!AuthenticationService.Instance.IsSignedIn) // If not signed in, wait before retrying
            {
                yield return new WaitForSeconds(RetryDelay);
            }
        }

        // Once signed in, save the player ID
        SavePlayerID();
    }

    // Function to sign in anonymously
    private IEnumerator SignIn()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield break; // Don't attempt login if without valid Internet connection (avoid crash)
        }
        // The task's result is never inspected; success is judged only by IsSignedIn in the
        // caller.
        var signInTask = AuthenticationService.Instance.SignInAnonymouslyAsync();

        while (!signInTask.IsCompleted)
        {
            yield return null; // Wait until the sign-in task is complete
        }
    }

    // Function to save the player ID within PlayerPrefs.
    private void SavePlayerID()
    {
        string playerID = AuthenticationService.Instance.PlayerId;
        if (!string.IsNullOrEmpty(playerID))
        {
            // Save playerID to PlayerPrefs
            PlayerPrefs.SetString(PlayerIDKey, playerID);
            PlayerPrefs.Save();
        }
    }

    // Static method to retrieve player ID from PlayerPrefs from other classes.
    public static string GetPlayerID()
    {
        // An empty string means no player ID has been saved yet.
        return PlayerPrefs.GetString(PlayerIDKey, "");
    }
}
