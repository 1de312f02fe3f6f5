/*
 * Moves its object by the raw Horizontal and Vertical axes at speed units per second, with no
 * collision or limits.
 */
using UnityEngine;

public class CameraWASD : MonoBehaviour
{
    [SerializeField] private float speed = 10f;

    private void Update()
    {
        transform.position += new Vector3(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")) * (speed * Time.deltaTime);
    }
}
