/*
 * Shows one background-unlock milestone. Every frame it compares GameManager's total score with
 * its threshold, chooses a locked, unlocked or selected icon, and fills the progress texts.
 * Clicking a locked milestone only plays a sound. Clicking an unlocked one makes its ID the
 * current background, which the next poll then shows as selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class Milestone : MonoBehaviour, IPointerClickHandler {

    [Header("Milestone")]
    [SerializeField] private int milestoneID;
    [SerializeField] private int milestoneScore;
    [Header("References")]
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI percentageText;
    [SerializeField] private GameObject iconLocked;
    [SerializeField] private GameObject iconUnlocked;
    [SerializeField] private GameObject iconSelected;
    
    private int state; // 0: locked, 1: unlocked, 2: selected

    private GameManager gameManager;
    private AudioManager audioManager;

    void Awake() {
        this.gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        UpdateMilestone();
    }

    private void Start() {
        // Read in Start, which Unity runs after every Awake in the scene.
        this.audioManager = AudioManager.instance;
    }

    void Update()
    {
        UpdateMilestone();
    }

    public void UpdateMilestone() {
        int totalScore = this.gameManager.GetTotalScore();

        if(totalScore >= this.milestoneScore) {
            // Selected means this milestone's ID is the active background index.
            if(this.gameManager.GetBackgroundIndex() == this.milestoneID) {
                this.state = 2;
                SetIcon(this.state);
            } else {
                this.state = 1;
                SetIcon(this.state);
            }

            // Once reached, milestone 0 keeps whatever its labels already show.
            if(this.milestoneID != 0) {
                this.percentageText.text = "100,0%";
                this.scoreText.text = this.milestoneScore.ToString() + " / " + this.milestoneScore.ToString();
            }
        } else {
            this.state = 0;
            SetIcon(this.state);

            // Progress as a percentage. For example, 250 of 1000 gives "25.0%" and "250 / 1000".
            float value = ((float)totalScore / this.milestoneScore) * 100f;

            this.percentageText.text = value.ToString("0.0") + "%";
            this.scoreText.text = totalScore.ToString() + " / " + this.milestoneScore.ToString();
        }
    }

    /// <summary>
    /// Exactly one of the three icons is left active; any other state value leaves all three
    /// unchanged.
    /// </summary>
    private void SetIcon(int state) {
        switch(state) {
            case 0: // locked
                this.iconLocked.SetActive(true);
                this.iconUnlocked.SetActive(false);
                this.iconSelected.SetActive(false);
                break;
            
            case 1: // unlocked
                this.iconLocked.SetActive(false);
                this.iconUnlocked.SetActive(true);
                this.iconSelected.SetActive(false);
                break;
            
            case 2: // selected
                this.iconLocked.SetActive(false);
                this.iconUnlocked.SetActive(false);
                this.iconSelected.SetActive(true);
                break;
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        if(this.state == 0) {
            this.audioManager.Play("locked");
            return;
        }

        // State 2, the milestone already selected, ignores clicks.
        if(this.state == 1) {
            this.audioManager.Play("click");
            this.gameManager.SetBackground(this.milestoneID);
        }
    }
}
