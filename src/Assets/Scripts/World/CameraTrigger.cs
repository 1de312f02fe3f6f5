/*
 * Reconfigures the shared CameraMovement when the player enters. Bounds, zoom and lock flags are
 * always copied, while position and color change only when their flags are on.
 */
using UnityEngine;

public class CameraTrigger : MonoBehaviour
{
    /// <summary>
    /// Defaults of ±999999 leave the camera effectively unbounded.
    /// </summary>
    [Header("Boundaries")]
    [SerializeField] private float max_x = 999999f;
    [SerializeField] private float max_y = 999999f;
    [SerializeField] private float min_x = -999999f;
    [SerializeField] private float min_y = -999999f;
    
    [Space(10)]
    [Header("Zoom and Lock")]
    [SerializeField] private float fov = 5f;
    public bool lockToPlayer;
    [SerializeField] private bool lockX;
    [SerializeField] private bool lockY;
    
    [Space(10)]
    [Header("Set Position")]
    [SerializeField] private bool setPosition;
    [SerializeField] private Vector2 position;
    
    [Space(10)]
    [Header("Color change")]
    [SerializeField] private bool changeColor;
    [SerializeField] private bool changeToDefault;
    [SerializeField] private Color color;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            // Every trigger overwrites all four bounds, so each zone must carry its full set.
            CameraMovement.instance.max_y = max_y;
            CameraMovement.instance.max_x = max_x;
            CameraMovement.instance.min_y = min_y;
            CameraMovement.instance.min_x = min_x;
            CameraMovement.instance.fov = fov;

            CameraMovement.instance.lockX = lockX;
            CameraMovement.instance.lockY = lockY;
            CameraMovement.instance.lockToPlayer = lockToPlayer;

            if (setPosition)
            {
                // z is -10 so the camera sits in front of the 2D scene; reachedTarget is cleared
                // so the new point is not treated as already reached.
                CameraMovement.instance.moveToPos = new Vector3(position.x, position.y, -10);
                CameraMovement.instance.reachedTarget = false;
            }

            if (changeColor)
            {
                // changeToDefault takes precedence over color and restores CameraMovement's
                // defaultColor.
                if (changeToDefault)
                {
                    CameraMovement.instance.targetColor = CameraMovement.instance.defaultColor;
                }
                else
                {
                    CameraMovement.instance.targetColor = color;
                }
            }
        }
    }
}
