/*
 * Removes any object that collides with this one from the scene.
 */
using UnityEngine;

public class DestroyerManager : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        Destroy(collision.gameObject);
    }
}
