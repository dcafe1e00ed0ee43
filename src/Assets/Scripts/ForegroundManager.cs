using UnityEngine;

public class ForegroundManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log(collision.gameObject.tag);
        // Removes this foreground object once it enters a Destroyer-tagged trigger.
        if (collision.gameObject.CompareTag("Destroyer")) Destroy(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
