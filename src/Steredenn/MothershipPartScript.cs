/*
 * Base for mothership boss parts: after base setup it swaps in inspector-linked sprite and
 * animator, and before base start it casts Boss to MothershipBossScript, throwing if it is another
 * type.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class MothershipPartScript : BossPartScript
    {
        [Header("Mothership: part")]
        public SpriteRenderer linkedSprite;
        public SimpleAnimator linkedAnimator;

        protected MothershipBossScript mother;

        protected override void AwakeMe()
        {
            base.AwakeMe();

            if (linkedSprite != null)
            {
                _spriteRenderer = linkedSprite;
            }
            if (linkedAnimator != null)
            {
                animator = linkedAnimator;
            }
        }

        protected override void StartMe()
        {
            mother = (MothershipBossScript)Boss;
            base.StartMe();
        }
    }
}
