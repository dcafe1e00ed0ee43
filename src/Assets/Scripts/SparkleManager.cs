using UnityEngine;

public class SparkleManager : MonoBehaviour
{
    System.DateTime StartedAt;
    float MsToDestroy;
    // Start is called before the first frame update
    void Start()
    {
        StartedAt = System.DateTime.Now;
        // Each sparkle lives 100 to 300 ms, measured in wall-clock time.
        MsToDestroy = Random.Range(100f, 300f);
    }

    // Update is called once per frame
    void Update()
    {
        if (StartedAt.AddMilliseconds(MsToDestroy) < System.DateTime.Now)
        {
            Destroy(this.gameObject);
        }
    }
}
