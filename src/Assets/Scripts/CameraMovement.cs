/*
 * Moves the camera in LateUpdate, after every Update and coroutine of the frame. It either pans at
 * moveSpeed toward moveToPos until it arrives, or follows the player on each unlocked axis. The
 * result is clamped to the min/max box and pinned at z −10, while size and background colour ease
 * toward fov and targetColor.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    public static CameraMovement instance;

    [HideInInspector] public float max_x = 999999f;
    [HideInInspector] public float max_y = 999999f;
    [HideInInspector] public float min_x = -999999f;
    [HideInInspector] public float min_y = -999999f;
    [HideInInspector] public float fov = 5f;

    [HideInInspector] public bool lockToPlayer = true;
    [HideInInspector] public bool lockX;
    [HideInInspector] public bool lockY;

    [HideInInspector] public Vector3 moveToPos;
    /// <summary>
    /// Setting this to false starts a pan to moveToPos; the player is ignored until the camera gets
    /// there.
    /// </summary>
    [HideInInspector] public bool reachedTarget = true;

    [HideInInspector] public Color targetColor;
    [HideInInspector] public Color defaultColor;

    [SerializeField] private float moveSpeed = 10f;
    [SerializeField] private float easeSpeed = 3f;

    private Camera _camera;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        _camera = GetComponent<Camera>();
        defaultColor = _camera.backgroundColor;
        targetColor = defaultColor;
    }

    private void LateUpdate()
    {
        var position = transform.position;

        if (!reachedTarget)
        {
            position = Vector3.MoveTowards(position, moveToPos, moveSpeed * Time.deltaTime);
            // MoveTowards returns the target itself once it is within one step (10 × 0.02 = 0.2
            // units), so exact equality is enough to end the pan.
            reachedTarget = position == moveToPos;
        }
        else if (lockToPlayer)
        {
            var player = PlayerMovement.Instance.transform.position;
            position = new Vector3(lockX ? position.x : player.x, lockY ? position.y : player.y);
        }

        transform.position = new Vector3(Mathf.Clamp(position.x, min_x, max_x), Mathf.Clamp(position.y, min_y, max_y), -10);
        // Each frame closes 3 × 0.02 = 6% of the remaining gap: a size of 5 easing toward fov 8
        // becomes 5.18, then about 5.35.
        _camera.orthographicSize = Mathf.Lerp(_camera.orthographicSize, fov, easeSpeed * Time.deltaTime);
        _camera.backgroundColor = Color.Lerp(_camera.backgroundColor, targetColor, easeSpeed * Time.deltaTime);
    }
}
