using UnityEngine;
using System;

/// <summary>
/// The Particle Stream uses a simple pooling technique to generate
/// new Particles without heavy GC costs.
/// </summary>
public class ParticleStream : MonoBehaviour
{

    public UnityEngine.Object particlePrefab;
    public ParticleSystem[] particlePool;
    private int lastUsedPooledParticle;

    private void Awake()
    {
        //Instantiate the particle pool
        particlePool = new ParticleSystem[5];
        for (int i = 0; i < particlePool.Length; i++)
        {
            particlePool[i] = ((GameObject)GameObject.Instantiate(particlePrefab)).GetComponent<ParticleSystem>();
            particlePool[i].Stop();
        }
    }

    /// <summary>
    /// Finds a particle system from the particle pool and fires it at the specified
    /// location and orientation
    /// </summary>
    public virtual void StreamParticleAt(Vector3 v, Quaternion rot)
    {
        //Increment the number of particles we've used, and loop back around to 0 if necessary
        lastUsedPooledParticle++;
        if (lastUsedPooledParticle >= particlePool.Length)
        {
            lastUsedPooledParticle = 0;
        }

        //Wake up the particle and fire it
        if (!particlePool[lastUsedPooledParticle].gameObject.active)
        {
            particlePool[lastUsedPooledParticle].gameObject.SetActive(true);
        }

        // Stopping before moving makes each call restart emission at the new pose.
        particlePool[lastUsedPooledParticle].Stop();
        particlePool[lastUsedPooledParticle].transform.position = v;
        particlePool[lastUsedPooledParticle].transform.rotation = rot;
        particlePool[lastUsedPooledParticle].Play();
    }
}
