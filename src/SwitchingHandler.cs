/*
 * Runs a two-click selection over the container array. The first click enlarges a container and
 * remembers it. A second click on another container swaps their world positions, and a second
 * click on the same one cancels. Clicks are ignored while GameManager reports a pause.
 */
using UnityEngine;

public class SwitchingHandler : MonoBehaviour
{
    [Header("Containers")]
    [SerializeField] private GameObject[] containers;

    /// <summary>
    /// -1 means nothing is selected; otherwise this holds the index of the enlarged container.
    /// </summary>
    private int currentContainerIndex = -1;
    private GameManager gameManager;
    private AudioManager audioManager;

    private void Awake() {
        this.gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    private void Start() {
        this.audioManager = AudioManager.instance;
    }

    public void SelectContainer(int index) {
        if(this.gameManager.isPaused) return;

        if(currentContainerIndex == -1) {
            this.audioManager.Play("select");
            this.containers[index].GetComponent<Container>().ScaleUp();
            this.currentContainerIndex = index;
        } else {
            SwitchContainer(index);
        }
    }

    private void SwitchContainer(int index) {
        Container cont1;
        Container cont2;
        Transform t1;
        Transform t2;
        Vector3 pos;

        if(this.currentContainerIndex != index) {
            this.audioManager.Play("switch");

            t1 = this.containers[this.currentContainerIndex].transform;
            t2 = this.containers[index].transform;

            // Positions are swapped, not array slots, so each index still refers to the same
            // container object and its ID.
            pos = t1.position;
            t1.position = t2.position;
            t2.position = pos;

            cont1 = t1.GetComponent<Container>();
            cont2 = t2.GetComponent<Container>();

            cont1.ScaleDown();
            cont2.ScaleDown();

            this.currentContainerIndex = -1;
        } else {
            this.audioManager.Play("unselect");

            this.containers[index].GetComponent<Container>().ScaleDown();
            this.currentContainerIndex = -1;
        }        
    }

    /// <summary>
    /// Clears any selection and restores every container's original scale.
    /// </summary>
    public void Reset() {
        this.currentContainerIndex = -1;

        foreach(GameObject container in this.containers) {
            container.GetComponent<Container>().ScaleDown();
        }
    }
}
