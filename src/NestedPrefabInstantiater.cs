/*
 * On Start, spawns the prefab as a child of this object at a 2D offset, optionally copies this
 * object's sprite sorting layer to it, and passes the new object to OnInstantiate subscribers.
 */
using UnityEngine;

namespace Fenrirex
{
    public class NestedPrefabInstantiater : MonoBehaviour
	{	
		public GameObject Instantiated
		{
			get; private set;
		}

		public Vector2 position;

		public GameObject prefab;

		public string customName = "default";

		public bool copySpriteLayerFromParent = true;

		public event System.Action<GameObject> OnInstantiate;
			
		void Start()
		{
			// Spawns nothing when no prefab is set, or when an object has already been spawned.
			if (prefab != null && Instantiated == null)
			{
				Instantiated = (GameObject)Instantiate(prefab);
				Instantiated.transform.parent = this.transform;
				// The cast sets z to 0, so the offset moves the child only in x and y.
				Instantiated.transform.position = this.transform.position + (Vector3)position;
				
				var parentRenderer = GetComponent<SpriteRenderer>();
				var instantiatedRenderer = Instantiated.GetComponent<SpriteRenderer>();
				if (copySpriteLayerFromParent && parentRenderer != null && instantiatedRenderer != null)
				{
					instantiatedRenderer.sortingLayerName = parentRenderer.sortingLayerName;
				}	
						
				if (OnInstantiate != null)
				{
					OnInstantiate(Instantiated);
				}
			}
		}
		
	}
}
