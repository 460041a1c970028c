using UnityEngine;


/// <summary>
/// Handles two-tap bin swapping in the tutorial, filtered by the TutorialManager selection gate.
/// </summary>
public class TutorialSwitchingHandler : MonoBehaviour
{
    [Header("Containers")]
    [SerializeField]
    private GameObject[] containers;

    private TutorialManager tutorialManager;
    
    private AudioManager audioManager;

    private int currentContainerIndex = -1;

    private void Awake()
    {
        tutorialManager = GameObject.Find("TutorialManager").GetComponent<TutorialManager>();
    }

    private void Start()
    {
        //get access to audiomanager
        audioManager = AudioManager.instance;
    }

    public void SelectContainer(int index)
    {
        //do not switch container if game is paused
        if (tutorialManager.isPaused) return;

        //if a container should be selected
        if (tutorialManager.containerToSelect != -1)
        {
            //if it is the container the player should select
            if (tutorialManager.containerToSelect == index)
            {
                // Clearing the gate here is what signals the tutorial coroutine that the requested
                // bin was tapped.
                tutorialManager.containerToSelect = -1;
                containers[index].GetComponent<TutorialContainer>().ToggleHighlighting();
            }
            //if player tries to select container which should not be selected
            else
            {
                //stop switching
                return;
            }
        }


        //if no container is selected
        if (currentContainerIndex == -1)
        {
            //select new container
            audioManager.Play("select");

            containers[index].GetComponent<TutorialContainer>().ScaleUp();
            currentContainerIndex = index;
            return;
        }

        SwitchContainer(index);
    }

    private void SwitchContainer(int index)
    {
        //if the selected container is not the same as the current container
        if (currentContainerIndex != index)
        {
            //select new container
            audioManager.Play("switch");

            //get current container and container to switch with
            Transform currentContainer = containers[currentContainerIndex].transform;
            Transform containerToSwitch = containers[index].transform;

            //get the current container and container to switch position
            Vector3 currentPosition = currentContainer.position;
            Vector3 containerToSwitchPosition = containerToSwitch.position;

            //switch the positions
            currentContainer.position = containerToSwitchPosition;
            containerToSwitch.position = currentPosition;


            //scale down both containers
            currentContainer.GetComponent<TutorialContainer>().ScaleDown();
            containerToSwitch.GetComponent<TutorialContainer>().ScaleDown();

            //reset current container
            currentContainerIndex = -1;
        }
        else //otherwise do nothing and deselect current container
        {
            //play unselect sound effect
            audioManager.Play("unselect");

            containers[index].GetComponent<TutorialContainer>().ScaleDown();
            currentContainerIndex = -1;
        }
    }


    /// <summary>
    /// Clears any half-made selection so a stale first tap does not pair with a tap in the next
    /// game.
    /// </summary>
    public void Reset()
    {
        currentContainerIndex = -1;
        foreach (GameObject container in containers)
        {
            container.GetComponent<TutorialContainer>().ScaleDown();
        }
    }

    public void HighlightContainer(int index)
    {
        containers[index].GetComponent<TutorialContainer>().ToggleHighlighting();
    }

    public Vector3 GetContainerPosition(int index)
    {
        return containers[index].transform.position;
    }
}
