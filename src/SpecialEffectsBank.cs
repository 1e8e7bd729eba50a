/*
 * Catalog of effect prefabs keyed by name that builds a pool for each prefab with pooling enabled.
 * Create takes a pooled copy or instantiates one, parents it under a persistent container, then
 * positions or attaches it. Remove recycles or destroys an effect by looking up its name. After a
 * level load, active effects not marked dontDestroyOnLevelChange are removed.
 */
#region using

using System.Linq;
using System.Reflection;
using Fenrirex.Steredenn;
using UnityEngine;

#endregion

namespace Fenrirex
{
    /// <summary>
    /// Per-prefab entry. The pool stays null unless LoadData builds one for a pooling entry.
    /// </summary>
    public class SpecialEffectBankData
    {
        public SpecialEffectScript prefab;

        public bool pooling;
        public int poolCapacity;
        public SpecialEffectPool pool;

        public SpecialEffectBankData()
        {
            prefab = null;
            pool = null;
            pooling = false;
            poolCapacity = 0;
        }

        public SpecialEffectBankData(SpecialEffectScript p)
        {
            prefab = p;
            // Pool settings come from the prefab's own inspector values.
            pooling = p.enablePooling;
            poolCapacity = p.poolCapacity;
            pool = null;
        }
    }

    public class SpecialEffectsBank : Bank<SpecialEffectBankData, SpecialEffectScript, SpecialEffectsBank>
    {
        private GameObject specialEffects;

        private void OnLevelWasLoaded()
        {
            // FindObjectsOfType returns only active objects, so idle pooled copies are not
            // touched.
            var sfxs = FindObjectsOfType<SpecialEffectScript>();
            foreach (var s in sfxs)
            {
                if (!s.dontDestroyOnLevelChange)
                    Remove(s);
            }
        }

        protected override SpecialEffectBankData ExtractFrom(SpecialEffectScript source)
        {
            return new SpecialEffectBankData(source);
        }

        protected override string NameFor(SpecialEffectScript source)
        {
            return source.name;
        }

        protected override void LoadData()
        {
            base.LoadData();
            specialEffects = new GameObject("Special effects");
            // Effects parented here survive scene loads until removed.
            DontDestroyOnLoad(specialEffects);

            var pooled = data.Values.Where(d => d.pooling).ToArray();

            foreach (var p in pooled)
            {
                // Each pool gets its own container under the bank, where its idle copies live.
                var container = new GameObject(p.prefab.name);
                container.transform.parent = transform;
                var pool = new SpecialEffectPool(p.prefab, p.poolCapacity, container.transform);
                pool.Initialize();
                p.pool = pool;
            }
        }

        #region Create/remove

        public static SpecialEffectScript Create(string name, Vector3 position)
        {
            return Create(name, position, false, null);
        }

        public static SpecialEffectScript Create(string name, Vector3 position, bool keepPrefabPosition)
        {
            return Create(name, position, keepPrefabPosition, null);
        }

        public static SpecialEffectScript Create(string name, Vector3 position, bool keepPrefabPosition,
            Transform parent)
        {
            // Without a bank instance, callers get null and must check for it.
            if (instance == null)
            {
                Logger.LogWarning("Missing instance of '" + typeof (SpecialEffectsBank).Name +
                                  "' script, no special effect can be played.");
                return null;
            }

            var bd = instance.Get(name);

            if (bd == null)
            {
                Logger.LogWarning("Missing effect '" + name + "'.");
                return null;
            }


            GameObject sfxObj = null;
            SpecialEffectScript sfx = null;

            if (bd.pooling)
            {
                sfx = bd.pool.Get();
                sfxObj = sfx.gameObject;
            }
            else
            {
                // Instantiate appends a clone suffix to the name. Remove then finds no entry, but
                // still destroys the object.
                sfxObj = Object.Instantiate(bd.prefab.gameObject) as GameObject;
                sfx = sfxObj.GetComponent<SpecialEffectScript>();
            }

            sfxObj.transform.parent = instance.specialEffects.transform;

            if (parent != null)
            {
                sfx.attachedTo = parent;
                // Spawning at (5, 2, 0) with the parent at (3, 1, 0) stores (2, 1, 0), which
                // LateUpdate keeps adding to the parent's position.
                sfx.attachedRelativePosition = position - parent.transform.position;
            }
            sfxObj.transform.position = position;

            // Overrides the given position with the prefab's world position. Any attachment offset
            // was already computed from the given position.
            if (keepPrefabPosition)
                sfxObj.transform.position = bd.prefab.transform.position;

            return sfx;
        }

        public static void Remove(SpecialEffectScript specialEffect)
        {
            // Also covers effects already destroyed, which compare equal to null in Unity.
            if (specialEffect == null)
                return;
            var map = instance.Get(specialEffect.name);

            if (map != null)
            {
                // Pooled entries recycle the copy; all other cases destroy the object.
                if (map.pooling)
                    map.pool.Recycle(specialEffect);

                else if (!map.pooling)
                    Destroy(specialEffect.gameObject);
            }
            else
                Destroy(specialEffect.gameObject);
        }

        #endregion
    }
}
