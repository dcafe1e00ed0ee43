/*
 * Spawns decorative foreground sprites near this object, one at a time, at random intervals of two
 * to five seconds measured by wall-clock time. Before each Instantiate it changes the sprite and
 * scale on the referenced foreground object, so every clone inherits the values set just before
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ForgroundSpawnerManager : MonoBehaviour
{
    private System.DateTime SpawnedAt;
    private float MsToSpawn;
    private int SpawnMin, SpawnMax;

    public GameObject foreground;
    public List<Sprite> foregroundSprites;
    private Sprite foregroundSprite;

    // Start is called before the first frame update
    void Start()
    {
        SpawnMin = 2000;
        SpawnMax = 5000;
        SpawnedAt = System.DateTime.Now;
        // The int overload of Random.Range excludes its maximum, so the delay is 2000 to 4999 ms.
        MsToSpawn = Random.Range(SpawnMin, SpawnMax);
    }

    // Update is called once per frame
    void Update()
    {
        if (SpawnedAt.AddMilliseconds(MsToSpawn) < System.DateTime.Now)
        {
            // The int range gives a horizontal offset of -5 to 5.
            Vector3 spawnAt = new Vector3(gameObject.transform.position.x + Random.Range(-5, 6), gameObject.transform.position.y, 20);
            // foregroundSprites must be non-empty, or this index fails.
            foregroundSprite = foregroundSprites[Random.Range(0, foregroundSprites.Count)];
            foreground.GetComponent<SpriteRenderer>().sprite = foregroundSprite;
            float scale = Random.Range(1f, 2f);
            foreground.GetComponent<Transform>().localScale = new Vector3(scale,scale);
            Instantiate(foreground, spawnAt, Quaternion.identity);
            SpawnedAt = System.DateTime.Now;
            MsToSpawn = Random.Range(SpawnMin, SpawnMax);
        }
    }
}
