/*
 * Main cannon that turns toward the player's movement direction when it fires. Attack builds a
 * target angle from a horizontal part (0 or 180) and a vertical part (±90, mirrored when facing
 * left). Update then turns the cannon toward that angle by at most 8 degrees a frame.
 */
using UnityEngine;

using Fenrirex.Steredenn;

namespace Fenrirex.Steredenn
{
    public class MultiplexMainCannon : LauncherScript
    {
        private PlayerScript player;

        private float targetAngle;
        private float currentAngle;
        private float angleX;
        private float angleY;
        /// <summary>
        /// 1 when facing right and -1 when facing left; it mirrors the vertical part so that up
        /// still points up.
        /// </summary>
        private float angleDir;

        private bool updateAngle;

		public MultiplexMainCannon ()
        {
		}

        public override void Start()
        {
            base.Start();

            player = PlayerManagerScript.Player1;
            updateAngle = false;
            angleDir = 1;
        }

        public override void Update()
        {
            base.Update();
            
            if (updateAngle)
            {
                // Steps by 8 degrees a frame, then snaps once within 8; for example, from 180 to
                // 90 it takes 11 steps to reach 92, then snaps to 90.
                if (Mathf.Abs(targetAngle - currentAngle) > 8)
                {
                    currentAngle += 8 * Mathf.Sign(targetAngle - currentAngle);
                }
                else
                {
                    currentAngle = targetAngle;
                }

                // The rotation is rebuilt from identity each frame, so currentAngle is absolute.
                transform.rotation = Quaternion.identity;
                transform.Rotate(0, 0, currentAngle);
            }
        }

        public override int Attack()
        {
            updateAngle = false;
            if (player != null)
            {
                Vector2 playerDir = player.Direction;
                if (playerDir != Vector2.zero)
                {
                    // Dead zone: any component within 0.15 of zero counts as no input.
                    float tol = 0.15f;

                    if (playerDir.x < -tol)
                    {
                        angleX = 180;
                        angleDir = -1;

                        // Horizontal input first snaps the current angle to the facing, so the
                        // turn covers only the vertical part.
                        currentAngle = 180;
                        updateAngle = true;
                    }
                    else if (playerDir.x > tol)
                    {
                        angleX = 0;
                        angleDir = 1;

                        currentAngle = 0;
                        updateAngle = true;
                    }

                    if (playerDir.y > tol)
                    {
                        angleY = 90 * angleDir;
                        updateAngle = true;
                    }
                    else if (playerDir.y < -tol)
                    {
                        angleY = -90 * angleDir;
                        updateAngle = true;
                    }
                    else if (Mathf.Abs(playerDir.x) > tol)
                    {
                        // Pure horizontal input resets the vertical part, so the cannon points
                        // straight ahead.
                        updateAngle = true;
                        angleY = 0;
                    }

                    targetAngle = angleX + angleY;
                }
            }
            return base.Attack();
        }
    }
}
