/*
 * Runs one sorting bin. A click is passed to SwitchingHandler, which calls ScaleUp and ScaleDown
 * to mark the selection. Items that enter its 2D trigger are judged against its trash type. Awake
 * finds GameManager and TrashManager by object name and maps containerID to a type string. Correct
 * sorts, wrong sorts, rebounds and power-ups are all reported to TrashManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Container : MonoBehaviour, IPointerClickHandler {

    [Header("ContainerID")]
    [SerializeField] private int containerID;
    [Header("UpScale Values")]
    [SerializeField] private float upScaleValueX = 1.1f;
    [SerializeField] private float upScaleValueY = 1.3f;

    private string trashType;
    private Vector3 originalScale;
    private SwitchingHandler switchingHandler;
    private TrashManager trashManager;

    void Awake() {
        this.switchingHandler = GameObject.Find("GameManager").GetComponent<SwitchingHandler>();
        this.trashManager = GameObject.Find("TrashManager").GetComponent<TrashManager>();
        this.originalScale = this.transform.localScale;

        // IDs outside 0–4 leave trashType unset. OnPointerClick sends this same ID, so it must
        // match this container's index in SwitchingHandler's array.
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
        // X and Y are set to the absolute upscale values rather than multiplied by the original
        // scale; only Z keeps the original.
        this.transform.localScale = new Vector3(upScaleValueX, upScaleValueY, this.originalScale.z);
    }

    public void ScaleDown() {
        this.transform.localScale = this.originalScale;
    }

    private void OnTriggerEnter2D(Collider2D collider) {
        Item item = collider.gameObject.GetComponent<Item>();

        if(item.IsTrash()) {
            // With the trampoline active, trash reaching the basket bounces back up instead of
            // being scored or destroyed.
            if(this.trashType == "Basket" && this.trashManager.IsTrampolineActive()) {
                item.StartRebounce();
                return;
            }
            
            // Types are compared as exact strings, so an item's trashType must match spelling and
            // case, e.g. "Compost". The item is destroyed either way.
            if(item.GetTrashType() == this.trashType) {
                this.trashManager.CorrectlySeparated(); 
                Destroy(collider.gameObject);
            } else {
                this.trashManager.IncorrectlySeparated(item.GetItemName(), item.GetTrashType());
                Destroy(collider.gameObject);
            }
            return;
        } 
        
        // Only non-trash items reach this point. Power-ups count only in the basket but are
        // removed by any container.
        if(item.IsPowerUp()) {
            if(this.trashType == "Basket") {
                this.trashManager.ActivatePowerUp(item.GetPowerUpType());
            }            
            Destroy(collider.gameObject);
        } 
    }
}
