/*
 * Fills one leaderboard row's four text fields. Rank and both scores are shown as plain integer
 * strings and the player ID as given.
 */
using UnityEngine;
using TMPro;

public class LeaderboardEntryUI : MonoBehaviour {
    [SerializeField] private TextMeshProUGUI rankText;
    [SerializeField] private TextMeshProUGUI playerIDText;
    [SerializeField] private TextMeshProUGUI totalScoreText;
    [SerializeField] private TextMeshProUGUI highestScoreText;

    public void SetEntryData(int rank, string playerID, int totalScore, int highestScore) {
        this.rankText.text = rank.ToString();
        this.playerIDText.text = playerID;
        this.totalScoreText.text = totalScore.ToString();
        this.highestScoreText.text = highestScore.ToString();
    }
}
