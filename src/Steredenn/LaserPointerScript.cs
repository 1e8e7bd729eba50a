/*
 * Plays one laser-pointer attack and then destroys its own object. The Laser coroutine waits out
 * the pointer phase, then activates the laser with zero width, shaking the camera and playing a
 * sound. Update widens the laser each frame while enableLaser is set. After the laser duration,
 * the coroutine shrinks its height to zero, deactivates it and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class LaserPointerScript : MonoBehaviour
    {
        [Header("Bindings")]
        public GameObject pointer;
        public GameObject laser;

        [Header("Settings")]
        public float pointerDuration = 0.9f;
        public float laserDuration = 0.8f;
        private float effectiveDuration;

        private bool enableLaser;

        private void Start()
        {
            this.laser.SetActive(false);
            effectiveDuration = this.laserDuration;
            effectiveDuration -= GameRandom.Range( 0.2f, 0.2f);
            StartCoroutine(Laser());
        }

        IEnumerator Laser()
        {
            yield return new WaitForSeconds(pointerDuration);

            this.enableLaser = true;
            // Zero x scale so the beam grows out from nothing through Update.
            laser.transform.localScale = new Vector3(0f, 1f);
            this.laser.SetActive(true);
            CameraShaker.ShakeCamera(0.1f, 0.1f);
            SoundsBank.PlayOneShotAtPosition(SoundsList.LaserPointerLaser, new Vector3(transform.position.x, 0f));

            yield return new WaitForSeconds(effectiveDuration);

            this.enableLaser = false;
            // Height drops 0.15 per frame, so from 1 the beam vanishes in 7 frames (1 - 7 × 0.15 =
            // -0.05).
            while (laser.transform.localScale.y > 0f)
            {
                laser.transform.localScale -= new Vector3(0f, 0.15f);
                yield return null;
            }
            this.laser.SetActive(false);

            Destroy(this.gameObject);
        }

        private void Update()
        {
            if (this.enableLaser)
            {
                // Growth is per rendered frame, not scaled by deltaTime.
                laser.transform.localScale += new Vector3(0.75f, 0f);
            }
        }

    }
}
