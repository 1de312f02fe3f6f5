/*
 * Holds the wind direction and snow state behind a static instance. While snowing, it emits one
 * snow particle each time its timer runs out.
 */
using UnityEngine;

public class Environment : MonoBehaviour
{
    public static Environment instance;

    [HideInInspector] public Vector2 windDirection = Vector2.zero;
    [HideInInspector] public bool snowing;
    [HideInInspector] public float snowParticleSpawnRate = 0.1f;

    [SerializeField] private ParticleSystem snow;

    private float _snowTimer;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        if (!snowing) return;

        // At 0.02 s per frame and a rate of 0.1, the timer runs out about every fifth frame.
        // Because it starts at 0, the first particle comes on the first frame.
        _snowTimer -= Time.deltaTime;
        if (_snowTimer > 0) return;

        _snowTimer = snowParticleSpawnRate;
        snow.Emit(1);
    }
}
