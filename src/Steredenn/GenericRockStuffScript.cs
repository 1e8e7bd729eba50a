/*
 * Base for events that scatter rock prefabs. Start turns the serialized elements into a weighted
 * table, and subclasses call CreateRock to spawn a randomly chosen prefab as a child moving in a
 * given direction and speed. Spawned rocks have their enemy script and behavior switched off and
 * get this event's tint, scale, sorting layer and collider setting. On Disappear they are detached
 * before the event object is destroyed, so rocks already spawned outlive the event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    [Serializable]
	public class AsteroidFieldElement
	{
        public GameObject prefab;
		[Range(0f,1f)]
		public float purcent;
	}

	public abstract class GenericRockStuffScript : EventScript
	{
        public AsteroidFieldElement[] elements;
        protected List<KeyValuePair<float, GameObject>> elementsTable;
		public string layerName;
        public Color tint = Color.white;
		public Vector3 scale = Vector3.one;
		public float minSpeed = 6f;
		public float maxSpeed = 10f;
		public bool enableColliders = true;

        public override void Start()
		{
			base.Start();
			elementsTable = new List<KeyValuePair<float, GameObject>>();
			foreach (var element in elements)
			{
				// purcent is used directly as the draw weight for its prefab.
				elementsTable.Add(new KeyValuePair<float, GameObject>(element.purcent, element.prefab));
			}
		}

		protected GameObject CreateRock(float x, float y, Vector2 direction, float speed)
		{
			GameObject prefab = RandomEx.RandomProbability(elementsTable);
			GameObject instance = Instantiate(prefab);
			instance.transform.parent = transform;
			instance.transform.position = new Vector3(x, y);
			instance.transform.localScale = scale;
			var move = instance.AddOrGetComponent<MoveScript>();
			if (move != null)
			{
				move.direction = direction;
				move.speed = speed;
				move.ApplyScrolling = false;
			}
			var enemy = instance.GetComponent<EnemyScript>();
			if (enemy != null)
			{
				enemy.enabled = false;
                // LockBehavior stops the enemy's own enable and disable hooks from changing the
                // behavior's enabled state.
                enemy.LockBehavior = true;
            }
			var behavior = instance.GetComponent<BehaviorScript>();
			if (behavior != null)
			{
				behavior.enabled = false;
            }
			SpriteRenderer sprite = instance.GetComponent<SpriteRenderer>();
			if (sprite != null)
			{
				sprite.color = tint;
				if (!string.IsNullOrEmpty(layerName))
                {
					sprite.sortingLayerName = layerName;
				}
			}
			Collider2D collider2D = instance.GetComponent<Collider2D>();
			if (collider2D != null)
			{
                collider2D.enabled = enableColliders;
            }
			return instance;
		}

		public override void Disappear ()
        {
			base.Disappear();

			foreach (var child in transform.GetChildren())
			{
				child.transform.parent = null;
			}
			Destroy(gameObject);
		}
	}
}
