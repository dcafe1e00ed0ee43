/*
 * While the left mouse button is held, spawns one particle each frame near the cursor. Before
 * cloning, it sets a random sprite and scale on the referenced particle object.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractionManager : MonoBehaviour
{
    public GameObject particle;
    public List<Sprite> particleSprites;
    private Sprite particleSprite;

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// The float Random.Range includes both ends, and the +1 raises the top. The defaults give -20
    /// to 21, and (0.25, 1) gives 0.25 to 2.
    /// </summary>
    private float GetRandomRange(float min = -20, float max = 20)
    {
        return Random.Range(min, max + 1);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            Vector3 mousePos = Input.mousePosition;
            // The jitter is in screen pixels and is added before conversion to world space. The z
            // of 20 is the depth passed to ScreenToWorldPoint.
            Vector3 spawnAt = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x + GetRandomRange(), mousePos.y + GetRandomRange(), 20));
            particleSprite = particleSprites[Random.Range(0, particleSprites.Count)];
            particle.GetComponent<SpriteRenderer>().sprite = particleSprite;
            float scale = GetRandomRange(0.25f, 1f);
            particle.GetComponent<Transform>().localScale = new Vector3(scale, scale);
            Instantiate(particle, spawnAt, Quaternion.identity);
        }
    }
}
