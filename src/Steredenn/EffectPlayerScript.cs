/*
 * Spawns a named special effect near this object at random intervals between minRate and maxRate
 * seconds, either repeatedly or just once, and draws its spawn area as an editor gizmo.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class EffectPlayerScript : MonoBehaviour
    {	
        public float minRate = 5f;
        public float maxRate = 5f;
        public string effect;
        public Rect rect;
        public bool loop = true;
        /// <summary>
        /// Seconds left until the next spawn. While it is zero or below, Update does nothing, so a
        /// non-positive first draw means no effect ever spawns.
        /// </summary>
        float cooldown;
        
        public void Start()
        {
            cooldown = UnityEngine.Random.Range(minRate, maxRate);
        }
        
        public void Update()
        {
            if(cooldown > 0)
            {
                cooldown -= Time.deltaTime;
                
                if(cooldown <= 0)
                {
                    cooldown = UnityEngine.Random.Range(minRate, maxRate);

                    Vector3 p = rect.GetVector2();

                    SpecialEffectsBank.Create(effect, transform.position + p); 
                    
                    // Destroy(this) removes only this component, leaving the GameObject in place.
                    if (!loop) Destroy(this);
                }
            }
        }
        
        void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            
            Gizmos.DrawWireCube(transform.position + (Vector3)rect.center, rect.size);
        }
    }
}
