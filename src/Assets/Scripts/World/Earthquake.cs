/*
 * Shakes its object around the position it had at Start while running is set. Destruction starts
 * the shake, and PlayerDead stops it and puts the object back.
 */
using UnityEngine;

public class Earthquake : MonoBehaviour
{
    public static Earthquake instance;

    [SerializeField] private float strength = 0.2f;

    [HideInInspector] public bool running;

    private Vector3 _origin;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        _origin = transform.position;
    }

    private void Update()
    {
        if (!running) return;

        // Each axis is offset by at most strength (0.2), using sines at two different rates, 50
        // and 37, so x and y do not move in step.
        transform.position = _origin + new Vector3(Mathf.Sin(Time.time * 50f), Mathf.Sin(Time.time * 37f)) * strength;
    }

    public void Destruction()
    {
        running = true;
    }

    public void PlayerDead()
    {
        running = false;
        transform.position = _origin;
    }
}
