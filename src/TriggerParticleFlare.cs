/*
 * Plays a particle system, found on this object or its children, each time a Player-layer collider
 * enters. It stops the system whenever the object is enabled or disabled, so no running effect
 * carries over between activations.
 */
using UnityEngine;

public class TriggerParticleFlare : MonoBehaviour
{
    private ParticleSystem particle;
    private int playerLayer;

    #region Private Methods
    private void Awake()
    {
        // GetComponentInChildren also checks this object itself. If nothing is found, particle
        // stays null and every use skips it.
        particle = transform.GetComponentInChildren<ParticleSystem>();
        playerLayer = LayerMask.NameToLayer("Player");
    }

    private void OnEnable()
    {
        if (particle != null)
        {
            particle.Stop();
        }
    }

    private void OnDisable()
    {
        if (particle != null)
        {
            particle.Stop();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == playerLayer)
        {
            if (particle != null)
            {
                particle.Play();
            }
        }
    }
    #endregion
}
