/*
 * Plays a scripted alarm sequence that needs no player input. It locks player 1, shows the
 * emergency weapon through a short-lived rejected bonus, then chains explosions, camera shakes, an
 * alarm loop and two texts. Counting the waits, warningKey appears about 6.25 s after Activate,
 * endKey about 8.75 s, and ended becomes true after about 11 s.
 */
using System.Collections;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class TutorialStepReady : TutorialStep
    {
        /// <summary>
        /// Both values are passed as they are to textPanel.SetText.
        /// </summary>
        public string warningKey;
        public string endKey;

        private bool ended;

        public override void Activate()
        {
            base.Activate();

            StartCoroutine(StartExplanations());
        }

        private IEnumerator StartExplanations()
        {
            yield return new WaitForSeconds(2f);

            PlayerScript p1 = PlayerManagerScript.Player1;
            // Controls stay locked, because nothing in this step unlocks them.
            p1.LockControls(true);

            p1.ChangeWeaponAnimation(p1.CurrentWeapon.chassis, WeaponChassis.Bullets);

            // Create a bonus to show the emergency weapon
            SpecialEffectScript bonus = SpecialEffectsBank.Create("bonus", p1.transform.position);

            // If the bank returns no effect, the bonus is skipped and the sequence goes on.
            if (bonus != null)
            {
                BonusScript bs = bonus.GetComponent<BonusScript>();
                // The bonus lives 0.75 s, carries a rocket launcher and goes straight through
                // Rejected.
                bs.timeToLive = 0.75f;
                bs.SetWeapon(WeaponEnum.RocketLauncher);
                bs.Rejected();
            }

            yield return new WaitForSeconds(3f);

            // Shake & sound
            SoundsBank.PlayOneShot("exploMed", transform);
            Fenrirex.CameraShaker.ShakeCamera(1f, 1f);

            yield return new WaitForSeconds(0.75f);

            // Alarm loop
            SoundsBank.Play(SoundsList.IntroPart2Alarm, transform);

            yield return new WaitForSeconds(0.5f);

            textPanel.SetText(warningKey);
            SoundsBank.PlayOneShot("exploMed", transform);
            Fenrirex.CameraShaker.ShakeCamera(1f, 1f);

            yield return new WaitForSeconds(0.5f);

            SoundsBank.PlayOneShot("exploMed", transform);
            Fenrirex.CameraShaker.ShakeCamera(1f, 1f);

            yield return new WaitForSeconds(1.25f);

            SoundsBank.PlayOneShot("exploMed", transform);
            Fenrirex.CameraShaker.ShakeCamera(1f, 1f);

                        
            yield return new WaitForSeconds(0.75f);
            textPanel.SetText(endKey);

            yield return new WaitForSeconds(1.5f);

            SoundsBank.PlayOneShot("exploMed", transform);
            Fenrirex.CameraShaker.ShakeCamera(1f, 1f);

            yield return new WaitForSeconds(0.75f);

            SoundsBank.PlayOneShot("exploMed", transform);
            Fenrirex.CameraShaker.ShakeCamera(1f, 1f);

            // Reached about 11 s after Activate: 2 + 3 + 0.75 + 0.5 + 0.5 + 1.25 + 0.75 + 1.5 +
            // 0.75.
            ended = true;

            yield return null;
        }

        public override bool IsEnded()
        {
            return ended;
        }
    }
}
