/*
 * Pool of copies of one effect prefab, kept inactive under a root transform while idle. Assign
 * resets and activates a copy, and Recycle deactivates it and returns it to the root.
 * HandledByPool is true only while the pool itself changes an object's state.
 */
#region

using UnityEngine;

#endregion

namespace Fenrirex
{
    public class SpecialEffectPool : Pool<SpecialEffectScript>
    {
        private Transform root;
        private SpecialEffectScript prefab;

        public SpecialEffectPool(SpecialEffectScript prefab, int capacity, Transform root) : base(capacity)
        {
            this.prefab = prefab;
            this.root = root;
        }

        protected override SpecialEffectScript Create()
        {
            var obj = Object.Instantiate(prefab.gameObject);
            var sfx = obj.GetComponent<SpecialEffectScript>();

            sfx.HandledByPool = true;
            obj.transform.parent = root;
            obj.SetActive(false);
            // Drops the clone suffix so SpecialEffectsBank.Remove, which looks entries up by name,
            // finds this prefab's entry.
            obj.name = prefab.name;
            sfx.HandledByPool = false;
            return sfx;
        }

        public override void Assign(SpecialEffectScript sfx)
        {
            sfx.HandledByPool = true;
            // Reset restores default transform and arms the first-frame sound and flip before the
            // object becomes active.
            sfx.Reset();
            sfx.gameObject.SetActive(true);
            sfx.HandledByPool = false;
        }

        public override void Recycle(SpecialEffectScript sfx)
        {
            base.Recycle(sfx);

            sfx.HandledByPool = true;
            sfx.gameObject.SetActive(false);
            // Moves the copy back from the shared effects container that SpecialEffectsBank.Create
            // put it under.
            sfx.transform.parent = root;
            sfx.HandledByPool = false;
        }

        public override void Delete(SpecialEffectScript sfx)
        {
            if (sfx != null) Object.Destroy(sfx.gameObject);
        }

        public override string Name
        {
            get { return prefab.name; }
        }
    }
}
