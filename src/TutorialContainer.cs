/*
 * The tutorial-scene counterpart of Container, with the same ID-to-type mapping, click forwarding,
 * scaling and trigger handling. It is wired to TutorialSwitchingHandler on the TutorialManager
 * object and TutorialTrashManager on TrashManager. It also keeps its parent Canvas, whose sorting
 * override ToggleHighlighting flips on and off.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class TutorialContainer : MonoBehaviour, IPointerClickHandler {

    [Header("ContainerID")]
    [SerializeField] private int containerID;
    [Header("UpScale Values")]
    [SerializeField] private float upScaleValueX = 1.1f;
    [SerializeField] private float upScaleValueY = 1.3f;

    private string trashType;
    private Vector3 originalScale;
    private TutorialSwitchingHandler switchingHandler;
    private TutorialTrashManager trashManager;
    private Canvas parentCanvas;

    void Awake() {
        this.switchingHandler = GameObject.Find("TutorialManager").GetComponent<TutorialSwitchingHandler>();
        this.trashManager = GameObject.Find("TrashManager").GetComponent<TutorialTrashManager>();
        this.originalScale = this.transform.localScale;
        // Finds the nearest Canvas on this object or its ancestors; ToggleHighlighting depends on
        // it.
        this.parentCanvas = GetComponentInParent<Canvas>();

        switch(this.containerID) {
            case 0:
                this.trashType = "Recycling";
                break;
            case 1:
                this.trashType = "Returnables";
                break;
            case 2:
                this.trashType = "Compost";
                break;
            case 3:
                this.trashType = "Garbage";
                break;
            case 4:
                this.trashType = "Basket";
                break;
        }
        
    }

    public void OnPointerClick(PointerEventData eventData) {
        this.switchingHandler.SelectContainer(this.containerID);
    }

    public void ScaleUp() {
        // Sets absolute X and Y, not values relative to originalScale; Z keeps the original.
        this.transform.localScale = new Vector3(upScaleValueX, upScaleValueY, this.originalScale.z);
    }

    public void ScaleDown() {
        this.transform.localScale = this.originalScale;
    }

    private void OnTriggerEnter2D(Collider2D collider) {
        Item item = collider.gameObject.GetComponent<Item>();

        if(item.IsTrash()) {
            // While the trampoline is active, the basket bounces trash back up and nothing is
            // scored.
            if(this.trashType == "Basket" && this.trashManager.IsTrampolineActive()) {
                item.StartRebounce();
                return;
            }
            
            // Exact string comparison of the type names; the item is destroyed whether it matches
            // or not.
            if(item.GetTrashType() == this.trashType) {
                this.trashManager.CorrectlySeparated(); 
                Destroy(collider.gameObject);
            } else {
                this.trashManager.IncorrectlySeparated(item.GetItemName(), item.GetTrashType());
                Destroy(collider.gameObject);
            }
            return;
        } 
        
        // Only non-trash items get here. Power-ups take effect only in the basket but are
        // destroyed in every container.
        if(item.IsPowerUp()) {
            if(this.trashType == "Basket") {
                this.trashManager.ActivatePowerUp(item.GetPowerUpType());
            }            
            Destroy(collider.gameObject);
        } 
    }

    public void ToggleHighlighting() {
        // With overrideSorting on, the canvas uses its own sorting order instead of inheriting its
        // parent's; each call flips this setting.
        this.parentCanvas.overrideSorting = !this.parentCanvas.overrideSorting;
    }
}
