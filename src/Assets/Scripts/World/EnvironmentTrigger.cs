/*
 * On player entry, sets the shared Environment's wind, and also its snow state unless told to keep
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class EnvironmentTrigger : MonoBehaviour
{
    [SerializeField]
    private Vector2 windDirection = Vector2.zero;

    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the old field name.
    /// </summary>
    [FormerlySerializedAs("keepPreviousSettings")] [Header("Snow")]
    [SerializeField] private bool keepPreviousSnowSettings;
    [SerializeField] private bool snowing;
    [SerializeField] private float snowParticleSpawnRate = 0.1f;
    

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            // Always applied, so a trigger left at zero wind stops any wind.
            Environment.instance.windDirection = windDirection;
            
            if (!keepPreviousSnowSettings)
            {
                Environment.instance.snowing = snowing;
                Environment.instance.snowParticleSpawnRate = snowParticleSpawnRate;
            }
        }
    }
}
