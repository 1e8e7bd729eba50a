/*
 * Fills the area around this object with decorative ship groups at start. Each group picks a
 * weighted random formation, gets a random height, and is placed further along x than the group
 * before it. Every entry prefab is instantiated under a per-group root, tinted and moved to one
 * sorting layer.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Fenrirex.Steredenn
{
    [Serializable]
    public class FleetFormationEntry
    {
        /// <summary>
        /// Offset added to the group's base position, in world units.
        /// </summary>
        public Vector3 position;
        public GameObject prefab;
    }

    [Serializable]
    public class FleetFormation
    {
        public FleetFormationEntry[] entries;
        /// <summary>
        /// Weight passed together with the formation to RandomProbability when each group's
        /// formation is chosen.
        /// </summary>
        public float probability;
    }

    public class FleetGenerator : MonoBehaviour
    {
        public int min = 5;
        public int max = 20;
        public float minDistance = 0.25f;
        public float maxDistance = 1.0f;

        public Color tint = Color.white;

        public string layer = "Asteroids_back";

        public FleetFormation[] formations;

	    // Use this for initialization
	    void Start ()
	    {
            GenerateFleet();
	    }

        void GenerateFleet()
        {
            if (formations.Length == 0) return;

            // The integer overload of Random.Range excludes max, so the defaults give 5 to 19
            // groups.
            var count = UnityEngine.Random.Range(min, max);
            var basePosition = transform.position;

            var weights = formations.Select(f => new KeyValuePair<float, FleetFormation>(f.probability, f)).ToList();

            for (int i = 0; i < count; ++i)
            {
                var formation = weights.RandomProbability();

                // Only y is drawn again for each group; x keeps accumulating from the previous
                // group.
                basePosition.y = UnityEngine.Random.Range(-3f, 3f);

                var fleetRoot = new GameObject("Fleet " + i);
                fleetRoot.transform.parent = transform;
                fleetRoot.transform.localPosition = Vector2.zero;

                foreach (var e in formation.entries)
                {
                    var go = GameObject.Instantiate(e.prefab) as GameObject;
                    go.SetActive(true);
                    go.transform.position = basePosition + e.position;
                    go.transform.parent = fleetRoot.transform;

                    // Only a SpriteRenderer on the instance's root object is tinted; renderers on
                    // its children keep their own color and layer.
                    var sr = go.GetComponent<SpriteRenderer>();

                    if (sr != null)
                    {
                        sr.color = tint;
                        sr.sortingLayerName = layer;
                    }
                }

                // With the defaults, each next group starts 0.25 to 1.0 units to the right of the
                // last one.
                basePosition.x += UnityEngine.Random.Range(minDistance, maxDistance);
            }
        }
    }
}
