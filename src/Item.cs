/*
 * Moves a falling trash or power-up item down each frame and destroys it once it drops below y =
 * -8. It can also reverse the item into a timed upward rebound. Container triggers read its type
 * getters to score or activate it, and the speed setters let other code change how fast it falls.
 */
using System.Collections;
using UnityEngine;

public class Item : MonoBehaviour
{
    [Header("Item Name")]
    [SerializeField] private string itemName;
    [Header("Item Type")]
    [SerializeField] private bool isTrash;
    [SerializeField] private bool isPowerUp;
    [Header("Trash Type")]
    [SerializeField] private string trashType;
    [Header("PowerUp Type")]
    [SerializeField] private bool isTrampoline;
    [SerializeField] private bool isHourglass;
    [SerializeField] private bool isGrabber;
    
    /// <summary>
    /// Hides the inherited Component.transform with a reference cached in Awake.
    /// </summary>
    private new Transform transform;
    private float movementSpeed = 1.5f;
    private bool rebounce = false;

    void Awake(){
        this.transform = GetComponent<Transform>();
    }

    void Update()
    {
        if (!this.rebounce) {Move();}
    }

    private void Move() {
        this.transform.position += Vector3.down * this.movementSpeed * Time.deltaTime;

        if(this.transform.position.y < -8f) {
            Destroy(this.gameObject);
        }
    }

    public void UpdateMovementSpeed(float factor) {
        this.movementSpeed *= factor;
    }

    private IEnumerator rebounceCoroutine() {
        rebounce = true;
        // The rebound rises at no less than 2 units per second. For example, a fall speed of 1.5
        // gives an upward speed of 2 and a duration of 4 / 2 = 2 s. The item climbs just under 4
        // units because the speed shrinks by 0.9997 each frame.
        float upwardsMovementSpeed = Mathf.Max(2f, this.movementSpeed);

        float duration = 4f / upwardsMovementSpeed;
        float startTime = Time.time;

        while(startTime+duration > Time.time) {
            this.transform.position += Vector3.up * upwardsMovementSpeed * Time.deltaTime;
            upwardsMovementSpeed *= 0.9997f;
            yield return null;
        }

        // The item hovers briefly before falling again, since Update still skips Move until
        // rebounce is cleared.
        yield return new WaitForSeconds(.1f);

        rebounce = false;
    }

    public void StartRebounce() {
        StartCoroutine(rebounceCoroutine());
    }

    public void SetMovementSpeed(float speed) {
        this.movementSpeed = speed;
    }

    public string GetTrashType() {
        return this.trashType;
    }

    public int GetPowerUpType() {
        // Flags are checked in order, so the first one set wins; -1 means no flag is set.
        if(this.isTrampoline){return 0;}
        if(this.isHourglass){return 1;}
        if(this.isGrabber){return 2;}

        return -1;
    }

    public string GetItemName() {
        return this.itemName;
    }

    public bool IsTrash() {
        return this.isTrash;
    }

    public bool IsPowerUp() {
        return this.isPowerUp;
    }

    public bool IsRebounce() {
        return this.rebounce;
    }
}
