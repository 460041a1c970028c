/*
 * Pulses an object's uniform scale between its starting size and that size minus minScale. For
 * example, a start of 1 swings between 0.7 and 1.0, taking 1.2 s each way.
 */
using UnityEngine;

public class TextEffect : MonoBehaviour
{
    [SerializeField] private float minScale = .3f;
    [SerializeField] private float maxScale;

    void Start() {
        this.maxScale = this.gameObject.transform.localScale.x;

        this.minScale = this.gameObject.transform.localScale.x - this.minScale;
    }

    // Update is called once per frame
    void Update()
    {
        float scale = Mathf.PingPong(Time.time / 4, maxScale - this.minScale) + minScale;
        this.gameObject.transform.localScale = new Vector3(scale, scale, scale);
    }
}
