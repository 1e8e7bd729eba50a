/*
 * Finds the arm scripts under this enemy, gives each one this enemy as its parent, and enables it.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public sealed class SpiralerScript : EnemyScript
    {
        SpiralerPartScript[] parts;

        protected override void AwakeMe()
        {
            base.AwakeMe();

            this.parts = this.GetComponentsInChildren<SpiralerPartScript>();
            foreach (var p in this.parts)
            {
                p.parent = this;
                p.enabled = true;
            }
        }
    }
}
