/*
 * Hides a coin when a Player-tagged collider enters its trigger and adds it to the player's
 * collectedAfterCheck list; SetCollected(false) shows it again.
 */
using UnityEngine;

public class Collectable : MonoBehaviour
{
    public bool collected;

    public void SetCollected(bool value)
    {
        collected = value;
        GetComponent<SpriteRenderer>().enabled = !value;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (collected || !other.CompareTag("Player")) return;

        SetCollected(true);
        PlayerMovement.Instance.collectedAfterCheck.Add(this);
    }
}
