/*
 * Runs the damage tutorial step. Enable makes three dummy enemies invulnerable, and Activate lets
 * them take damage behind shields and starts Play. Play drops one shield at a time and waits for
 * each enemy to be destroyed before showing the next text. IsEnded reports the ended flag, which
 * is set only at the very end of Play.
 */
using System.Collections;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class TutorialStepDamages : TutorialStep
    {
        public EnemyScript enemy1red;
        public EnemyScript enemy2yellow;
        public EnemyScript enemy3purple;

        private bool ended;

        public override void Enable()
        {
            base.Enable();
            // Keeps the dummies from being killed before the step is activated.
            enemy1red.Health.allowDamages = false;
            enemy2yellow.Health.allowDamages = false;
            enemy3purple.Health.allowDamages = false;
        }

        public override void Activate()
        {
            base.Activate();

            // Enable damages on dummy
            enemy1red.Health.allowDamages = true;
            // Damage is allowed from here on, but each shield stays up until Play disables it.
            enemy1red.Behaviour.EnableShield();
            enemy2yellow.Health.allowDamages = true;
            enemy2yellow.Behaviour.EnableShield();
            enemy3purple.Health.allowDamages = true;
            enemy3purple.Behaviour.EnableShield();

            StartCoroutine(Play());
        }

        private IEnumerator Play()
        {
            // Polls once per frame until the player submits, so no enemy is unshielded before
            // that.
            while (!WasSubmitPressed())
            {
                yield return null;
            }

            textPanel.RemoveTextAndButton();

            yield return new WaitForSeconds(0.25f);

            textPanel.SetText("Tutorial_Damages_2");

            yield return new WaitForSeconds(1f);

            enemy1red.Behaviour.DisableShield();

            // The do-while always yields at least one frame. The != null test uses Unity's object
            // equality, which turns false once the enemy is destroyed, so an enemy that never dies
            // keeps the step from ending.
            do
            {
                yield return new WaitForEndOfFrame();
            }
            while (enemy1red != null);

            textPanel.SetText("Tutorial_Damages_3");

            yield return new WaitForSeconds(1f);

            enemy2yellow.Behaviour.DisableShield();

            do
            {
                yield return new WaitForEndOfFrame();
            }
            while (enemy2yellow != null);

            textPanel.SetText("Tutorial_Damages_4");

            yield return new WaitForSeconds(1f);

            enemy3purple.Behaviour.DisableShield();

            do
            {
                yield return new WaitForEndOfFrame();
            }
            while (enemy3purple != null);

            yield return new WaitForSeconds(1.5f);

            textPanel.SetTextAndButton("Tutorial_Damages_5");

            while (!WasSubmitPressed())
            {
                yield return null;
            }

            textPanel.RemoveTextAndButton();

            yield return new WaitForSeconds(0.25f);

            ended = true;

            yield return null;
        }

        public override bool IsEnded()
        {
            return ended;
        }
    }
}
