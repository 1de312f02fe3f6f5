/*
 * Moves the player to a target transform on trigger entry, either along one axis or fully.
 */
using UnityEngine;

public class Teleporter : MonoBehaviour
{
    
    [SerializeField] private Transform teleportTo;
    [SerializeField] private bool moveX;
    [SerializeField] private bool moveY;
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            // moveX wins when both flags are set. The single-axis moves assign a Vector2, which
            // sets z to 0.
            if (moveX)
            {
                other.transform.position = new Vector2(teleportTo.position.x, other.transform.position.y);
                return;
            }
            if (moveY)
            {
                other.transform.position = new Vector2(other.transform.position.x, teleportTo.position.y);
                return;
            }
            other.transform.position = teleportTo.position;
        }
    }
}
