/*
 * Loads a list of sentences from a JSON text asset in Resources at Start and returns a random one
 * on request. The JSON key must match the motivational_sentences field name for JsonUtility to
 * fill the list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SentencesData {
    public List<string> motivational_sentences;
}

public class SentenceLoader : MonoBehaviour {

    public string jsonFileName = "motivational_sentences";
    private SentencesData sentencesData;

    void Start() {
        LoadSentences();
    }

    private void LoadSentences() {    
        TextAsset sentencesJson = Resources.Load<TextAsset>(jsonFileName);

        if (sentencesJson != null) {
            this.sentencesData = JsonUtility.FromJson<SentencesData>(sentencesJson.text);
        } else {
            Debug.LogError("Cannot load file: " + this.jsonFileName);
        }
    }

    public string GetRandomSentence() {
        if (this.sentencesData != null && this.sentencesData.motivational_sentences.Count > 0) {
            // Integer Random.Range excludes its upper bound, so the index runs from 0 to Count -
            // 1.
            int randomIndex = Random.Range(0, this.sentencesData.motivational_sentences.Count);
            return this.sentencesData.motivational_sentences[randomIndex];
        } else {
            return "Whoopsie!";
        }
    }
}
