/*
 * Returns its particle object to the nearest parent ObjectPool when the particle system stops.
 */
using UnityEngine;

namespace DorreMex.Framework.PatternsAndStructures
{
    public class PooledParticle : MonoBehaviour
    {
        public void OnParticleSystemStopped()
        {
            GetComponentInParent<ObjectPool>().PoolReturn(gameObject);
        }
    }
}
