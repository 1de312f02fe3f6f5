/*
 * Drives the pause and end-of-level screens. Escape toggles pause, or shows the finish screen
 * again once the level is finished. Finish draws the death map, freezes the player and replaces
 * the camera's CameraMovement with CameraWASD. Menu returns to the Map scene, saving a checkpoint
 * first if the game is paused.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseFinishManager : MonoBehaviour
{
    public static PauseFinishManager instance;
    
    [SerializeField] private GameObject finishScreen;
    [SerializeField] private GameObject pauseScreen;
    [HideInInspector] public bool paused;
    [HideInInspector] public bool finished;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        if (!Input.GetKeyDown(KeyCode.Escape)) return;
        
        if (finished)
        {
            finishScreen.SetActive(true);
            return;
        }
        
        if (paused)
        {
            Unpause();
            return;
        }
        
        Pause();
    }

    public void Pause()
    {
        paused = true;
        pauseScreen.SetActive(true);
        PlayerMovement.Instance.freezeMovement = true;
    }

    public void Unpause()
    {
        paused = false;
        pauseScreen.SetActive(false);
        PlayerMovement.Instance.freezeMovement = false;
        // Clearing the flag alone is not enough, because Update turned physics simulation off
        // while frozen and EnableMovement turns it back on.
        PlayerMovement.Instance.EnableMovement();
    }

    public void Finish()
    {
        finished = true;
        DrawDeaths.instance.Draw();
        finishScreen.SetActive(true);
        PlayerMovement.Instance.freezeMovement = true;
        var cam = Camera.main;
        Destroy(cam.GetComponent<CameraMovement>());
        cam.gameObject.AddComponent(typeof(CameraWASD));
    }

    public void Menu()
    {
        if (paused)
        {
            var level = PlayerPrefs.GetInt("level");
            // Saving from pause stores the current checkpoint, so the level can resume there.
            var save = LevelLoader.instance.SaveLevel(false, true);
            SaveLoadSystem.instance.Save(level, save);
        }
        
        SceneManager.LoadSceneAsync("Map");
    }
}
