/*
 * Runs UnityWebRequest GET and JSON POST calls as coroutines, so static code that has no
 * MonoBehaviour of its own can still send requests. The first call creates the host object, and
 * later calls reuse it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Sends web requests from anywhere: each runs as a coroutine on a hidden object that is kept
/// across scenes. onError gets the error text, onResult the response body.
/// </summary>
public static class WebRequests
{
    private class WebRequestsMonoBehaviour : MonoBehaviour { }

    private static WebRequestsMonoBehaviour webRequestsMonoBehaviour;

    private static void Init()
    {
        // The null check also catches a host object that was destroyed, so a new one is made on
        // the next request.
        if (webRequestsMonoBehaviour == null)
        {
            GameObject gameObject = new GameObject("WebRequests");
            webRequestsMonoBehaviour = gameObject.AddComponent<WebRequestsMonoBehaviour>();
            // Keeps the host alive across scene loads, so a coroutine started before a load still
            // reaches its callback.
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
        }
    }

    public static void Get(string url, Action<string> onError, Action<string> onResult)
    {
        Init();
        webRequestsMonoBehaviour.StartCoroutine(SendRequest(UnityWebRequest.Get(url), onError, onResult));
    }

    public static void PostJson(string url, string json, Action<string> onError, Action<string> onResult)
    {
        Init();
        webRequestsMonoBehaviour.StartCoroutine(SendRequest(UnityWebRequest.Post(url, json, "application/json"), onError, onResult));
    }

    private static IEnumerator SendRequest(UnityWebRequest unityWebRequest, Action<string> onError, Action<string> onResult)
    {
        // The request is disposed after the callback returns, so callbacks must copy any data they
        // need.
        using (unityWebRequest)
        {
            yield return unityWebRequest.SendWebRequest();

            // Any result other than Success goes to onError, whether it is a connection, protocol
            // or data-processing failure. Exactly one callback runs.
            if (unityWebRequest.result != UnityWebRequest.Result.Success)
            {
                onError(unityWebRequest.error);
            }
            else
            {
                onResult(unityWebRequest.downloadHandler.text);
            }
        }
    }
}
