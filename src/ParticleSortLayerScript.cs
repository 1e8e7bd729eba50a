/*
 * On Start, puts this object's particle renderer on the sorting layer named in spriteLayer, so
 * particles sort among sprites.
 */
using UnityEngine;

namespace Fenrirex
{
    [RequireComponent(typeof(ParticleSystem))]
	public class ParticleSortLayerScript : MonoBehaviour
	{
        public string spriteLayer = "Default";
		// Use this for initialization
		void Start()
		{
            var particles = GetComponent<ParticleSystem>();
            var particlesRenderer = particles.GetComponent<Renderer>();
            particlesRenderer.sortingLayerName = spriteLayer;
        }

    }
}
