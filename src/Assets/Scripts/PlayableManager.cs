/*
 * Drives a single mask. The playable mask falls slowly and stops at y=0. It collects the starting
 * piece of each other mask with the same GameObject name that it touches, and it ignores pieces it
 * already has. Each collected mask is set to be destroyed 250 ms later through toDestruct, which
 * Update checks. Once every numbered piece is collected, the full image shows, the mask falls
 * again, and "playableExists" is set to 0 so GameManager picks a new playable mask.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayableManager : MonoBehaviour
{
    public bool playable;
    public float rotatingSpeed;
    public List<string> collectedPieces;
    /// <summary>
    /// MaxValue, set in Start, means no destruction is scheduled.
    /// </summary>
    public System.DateTime toDestruct;

    public void FixedUpdate()
    {
        if (playable == false)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the speed is in
            // degrees per second.
            transform.Rotate(0f, 0f, this.rotatingSpeed * Time.deltaTime);
        }
        else
        {
            transform.Rotate(0f, 0f, this.rotatingSpeed * Time.deltaTime);
        }

    }

    public void Start()
    {
        toDestruct = System.DateTime.MaxValue;

        if (playable)
        {
            gameObject.GetComponent<Rigidbody2D>().gravityScale = 0.15f;
            rotatingSpeed = 2f;
        }
        else
        {
            gameObject.GetComponent<Rigidbody2D>().gravityScale = Random.Range(0.1f, 0.4f);
            // The int overload gives -50 to 49 degrees per second. Its sign sets the spin
            // direction.
            rotatingSpeed = Random.Range(-50, 50);
        }
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        // Both colliding masks run this handler. If the playable side runs first, it has already
        // added the piece, so this check fails, but the playable side has set toDestruct itself.
        if (!playable && collision.gameObject.CompareTag("Mask") && collision.gameObject.GetComponent<PlayableManager>().playable && collision.gameObject.name == gameObject.name && !collision.gameObject.GetComponent<PlayableManager>().collectedPieces.Contains(collectedPieces.FirstOrDefault()))
        {
            toDestruct = System.DateTime.Now.AddMilliseconds(250);
        }

        if (playable && collision.gameObject.CompareTag("Mask") && collision.gameObject.name == gameObject.name)
        {
            string teamMateFirstPiece = collision.gameObject.GetComponent<PlayableManager>().collectedPieces.FirstOrDefault();
            if (!collectedPieces.Contains(teamMateFirstPiece))
            {
                collectedPieces.Add(teamMateFirstPiece);
                collision.gameObject.GetComponent<PlayableManager>().toDestruct = System.DateTime.Now.AddMilliseconds(250);
                gameObject.transform.Find(teamMateFirstPiece).gameObject.GetComponent<SpriteRenderer>().enabled = true;

                // Subtracting 1 leaves out the "all" child. With 4 children, collecting 3 pieces
                // completes the mask.
                if (collectedPieces.Count == gameObject.transform.childCount - 1)
                {
                    gameObject.transform.Find("all").gameObject.GetComponent<SpriteRenderer>().enabled = true;
                    // Update may have made the body Static, so it is made Dynamic again to let it
                    // fall.
                    gameObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                    gameObject.GetComponent<Rigidbody2D>().gravityScale = 0.25f;
                    playable = false;
                    PlayerPrefs.SetInt("playableExists", 0);
                }
            }
        }
    }

    public void Update()
    {
        // Runs once, when the playable mask first drops below 0. It freezes the body and snaps it
        // to y=0.
        if (playable && (gameObject.transform.position.y < 0 && gameObject.GetComponent<Rigidbody2D>().bodyType != RigidbodyType2D.Static))
        {
            gameObject.GetComponent<Rigidbody2D>().gravityScale = 0f;
            gameObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            gameObject.transform.position = new Vector3(gameObject.transform.position.x, 0, gameObject.transform.position.z);
        }
        if (toDestruct < System.DateTime.Now)
        {
            Destroy(this.gameObject);
        }
    }
}
