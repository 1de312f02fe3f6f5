/*
 * Plays one of two particle systems at a given point, chosen by ParticleType, unless the
 * showParticles setting is off. The static instance, set in Awake, lets callers reach it.
 */
using UnityEngine;

public enum ParticleType
{
    Death,
    Dasher
}

public class Particles : MonoBehaviour
{
    public static Particles instance;

    [SerializeField] private ParticleSystem deathParticles;
    [SerializeField] private ParticleSystem dasherParticles;

    private void Awake()
    {
        instance = this;
    }

    public void PlayParticle(ParticleType type, Vector3 position)
    {
        if (!SettingsManager.instance.GetSettings().showParticles) return;

        var particles = type == ParticleType.Death ? deathParticles : dasherParticles;
        particles.transform.position = position;
        particles.Play();
    }
}
