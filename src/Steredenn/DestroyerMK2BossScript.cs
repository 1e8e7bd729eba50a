/*
 * A destroyer whose active 2D collider follows the weapon state. Every trigger disables the
 * current collider, swaps to the loaded or unloaded one on those events, then enables the chosen
 * one.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class DestroyerMK2BossScript : DestroyerBossScript
    {
        [Header("Destroyer MK2")]
        public Collider2D unloadedCollider;

        public Collider2D loadedCollider;

        protected override void AwakeMe()
        {
            // Both colliders start off, with the unloaded one set as current before base setup
            // runs.
            this._col2d = unloadedCollider;
            unloadedCollider.enabled = false;
            loadedCollider.enabled = false;
            base.AwakeMe();
        }

        public override void Trigger(GameObject source, string eventName)
        {
            base.Trigger(source, eventName);

            this._col2d.enabled = false;

            if (eventName == "load_trigger")
            {
                this._col2d = loadedCollider;
            }
            else if (eventName == "unload_trigger")
            {
                this._col2d = unloadedCollider;
            }

            this._col2d.enabled = true;
        }
    }
}
