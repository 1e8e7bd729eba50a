/*
 * Cosmetic event base whose boss-stop hook does nothing and whose hyperspace hook destroys the
 * object.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class CosmeticEventScript : MonoBehaviour
    {
        public virtual void StopEventForBoss()
        {

        }

        public virtual void DestroyEventForHyperspace()
        {
            Destroy(gameObject);
        }
	}
}
