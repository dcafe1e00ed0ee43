/*
 * Keeps one player-controlled mask in play and fills the scene with falling masks. It works with
 * PlayableManager through the PlayerPrefs key "playableExists": PickPlayable writes 1, and
 * PlayableManager writes 0 when a playable mask is finished, which makes Update pick a new one.
 * Each spawn first edits the chosen template's children and its PlayableManager fields, then
 * instantiates it, so the clone starts in that state. Non-playable masks spawn at most once per
 * second while fewer than ten objects are tagged "Mask".
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public GameObject mask;
    public List<GameObject> masks;

    private int startingPiece;
    private List<string> spriteNames;

    private int chosen;
    private System.DateTime lastSpawnedAt;

    /// <summary>
    /// The int Random.Range excludes its maximum, so this returns an index from 0 to Count-1.
    /// </summary>
    private int GetRandomMask()
    {
        return Random.Range(0, masks.Count);
    }

    private void PickPlayable()
    {
        PlayerPrefs.SetInt("playableExists", 1);
        chosen = GetRandomMask();
        mask = masks[chosen];
        spriteNames = new List<string>() { "all" };

        // Builds child names "all", "1", "2", and so on, one per child. For example, 4 children
        // give "all", "1", "2", "3".
        while (spriteNames.Count < mask.transform.childCount)
        {
            spriteNames.Add(spriteNames.Count.ToString());
        }

        foreach (var spriteName in spriteNames)
        {
            mask.transform.Find(spriteName).gameObject.GetComponent<SpriteRenderer>().enabled = false;
        }

        // This picks from 1 to Count-1, so it never picks "all". With 4 names, Range(0,3) gives 0
        // to 2, and adding 1 gives 1 to 3.
        startingPiece = Random.Range(0, spriteNames.Count - 1) + 1;
        mask.transform.Find(startingPiece.ToString()).gameObject.GetComponent<SpriteRenderer>().enabled = true;

        Vector3 position = new Vector3(0, 12, 20);

        mask.GetComponent<PlayableManager>().playable = true;
        // The first entry is the piece this mask starts with. PlayableManager compares first
        // entries when masks collide.
        mask.GetComponent<PlayableManager>().collectedPieces = new List<string>() { startingPiece.ToString() };

        Instantiate(mask, position, Quaternion.identity);
    }
    // Start is called before the first frame update
    void Start()
    {
        PickPlayable();

        lastSpawnedAt = System.DateTime.Now;
    }

    // Update is called once per frame
    void Update()
    {
        if (PlayerPrefs.GetInt("playableExists") == 0)
        {
            PickPlayable();
        }

        if (GameObject.FindGameObjectsWithTag("Mask").Length < 10 && lastSpawnedAt.AddSeconds(1) < System.DateTime.Now)
        {
            int randomMask = GetRandomMask();
            GameObject mask = masks[randomMask];
            spriteNames = new List<string>() { "all" };
            while (spriteNames.Count < mask.transform.childCount)
            {
                spriteNames.Add(spriteNames.Count.ToString());
            }

            foreach (var spriteName in spriteNames)
            {
                mask.transform.Find(spriteName).gameObject.GetComponent<SpriteRenderer>().enabled = false;
            }

            int startingPiece = Random.Range(0, spriteNames.Count - 1) + 1;
            mask.transform.Find(startingPiece.ToString()).gameObject.GetComponent<SpriteRenderer>().enabled = true;
            mask.GetComponent<PlayableManager>().collectedPieces = new List<string>() { startingPiece.ToString() };
            mask.GetComponent<PlayableManager>().playable = false;

            float xPosition = Random.Range(-7f, 7f);
            Vector3 position = new Vector3(xPosition, 12, 20);

            Instantiate(mask, position, Quaternion.identity);

            lastSpawnedAt = System.DateTime.Now;
        }
    }
}
