/*
 * Restores a level's saved state when the scene starts and builds the record that is written back
 * when the level is left. Awake reads the level index from PlayerPrefs, loads that level's Save,
 * marks the collectables, applies easy mode and moves the player to a stored checkpoint. SaveLevel
 * combines the previous Save with the live collectable flags, and callers pass the result to
 * SaveLoadSystem.Save.
 */
using UnityEngine;

public class LevelLoader : MonoBehaviour
{
    public static LevelLoader instance;
    
    public GameObject[] collectables;
    public GameObject[] showOnEasyMode;
    public GameObject[] hideOnEasyMode;
    
    private void Awake()
    {
        instance = this;
        
        var level = PlayerPrefs.GetInt("level");
        
        var save = SaveLoadSystem.instance.Load(level);
        
        for (var i = 0; i < collectables.Length; i++)
        {
            // Collectables match saved flags by array position, so the save needs at least as many
            // flags as there are collectables.
            collectables[i].GetComponent<Collectable>().SetCollected(save.coinsCollected[i]);
        }

        if (PlayerPrefs.GetInt("isEasyMode") == 1)
        {
            foreach (var go in hideOnEasyMode)
            {
                go.SetActive(false);
            }

            foreach (var go in showOnEasyMode)
            {
                go.SetActive(true);
            }
        }

        // A stored {0, 0} means no checkpoint, and the player is moved only when both coordinates
        // are nonzero.
        if (save.checkpoint[0] != 0 && save.checkpoint[1] != 0)
        {
            PlayerMovement.Instance.GetComponent<Transform>().position = new Vector3(
                save.checkpoint[0],
                save.checkpoint[1],
                0);
        }

    }

    public Save SaveLevel(bool altExit = false, bool saveCheckpoint = false)
    {
        var previousSave = SaveLoadSystem.instance.Load(PlayerPrefs.GetInt("level"));
        // Rounded to whole units for storage, e.g. (12.6, -3.2) becomes (13, -3).
        var checkpoint = new[]
        {
            Mathf.RoundToInt(PlayerMovement.Instance.checkpoint.x),
            Mathf.RoundToInt(PlayerMovement.Instance.checkpoint.y)
        };

        try
        {
            // The alternate exit keeps the old completed flag, clears the checkpoint and sets
            // hiddenCompleted. A checkpoint save keeps both flags and stores the rounded point.
            // Otherwise the level is marked completed and the checkpoint is cleared.
            return altExit
            ? new Save(previousSave.completed,
                new[] { 
                    collectables[0].GetComponent<Collectable>().collected,
                    collectables[1].GetComponent<Collectable>().collected,
                    collectables[2].GetComponent<Collectable>().collected
                },
                new []{0,0},
                true)
            : saveCheckpoint
                ? new Save(previousSave.completed,
                    new[]
                    {
                        collectables[0].GetComponent<Collectable>().collected,
                        collectables[1].GetComponent<Collectable>().collected,
                        collectables[2].GetComponent<Collectable>().collected
                    },
                    checkpoint,
                    
                    previousSave.hiddenCompleted)
                : new Save(true,
                    new[]
                    {
                        collectables[0].GetComponent<Collectable>().collected,
                        collectables[1].GetComponent<Collectable>().collected,
                        collectables[2].GetComponent<Collectable>().collected
                    },
                    new [] {0, 0},
                    previousSave.hiddenCompleted);
        }
        catch (System.IndexOutOfRangeException)
        {
            // Reached when the level has fewer than three collectables. Every branch then marks
            // the level completed with no coins and hiddenCompleted false, and the branches differ
            // only in the checkpoint.
            return altExit
            ? new Save(true,
                new bool[3],
                new []{0,0},
                false)
            : saveCheckpoint
                ? new Save(true,
                    new bool[3],
                    checkpoint,
                    false)
                : new Save(true,
                    new bool[3],
                    new []{0,0},
                    false);
        }
        
    }
}
