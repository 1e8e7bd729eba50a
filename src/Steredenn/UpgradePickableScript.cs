/*
 * Start creates a hidden UpgradeWidget, and Update shows it once Pickable is set and pins it under
 * the orbit center. Setting Pickable records that center and starts a small circular orbit, which
 * pauses while DisplayContent holds the pickup at the center and resumes after HideContent eases
 * it back. Picked then runs the PickedAnimation coroutine, which locks the player's controls,
 * carries player and upgrade across the screen and destroys the object in the player's animation
 * callback. CloseAndDestroy is the path for an upgrade that was not taken.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Upgrade pickup that circles its spot once Pickable, can be taken only after Open(), and on
    /// pickup records the unlock, adds the upgrade to the run, applies it and plays a scripted
    /// sequence.
    /// </summary>
    public class UpgradePickableScript : PickableScript
    {
        [Header("Upgrade")]
        public Upgrade upgrade;

        [Header("Display")]
        public UpgradeWidget panelPrefab;

        [Header("Debug")]
        public bool debugMode;
        /// <summary>
        /// Takes effect only together with debugMode, and only outside the "Game" scene.
        /// </summary>
        public bool debugDestruction;

        /// <summary>
        /// Set by Open and cleared by Close; Picked returns without effect while it is false.
        /// </summary>
        bool opened;
        SimpleAnimator animator;
        UpgradeWidget ui;
        TintScript tinter;

        #region NOT LONELY BONUS
        bool moveStationary;
        /// <summary>
        /// True from DisplayContent until the ease back to the orbit finishes, which pauses the
        /// orbit.
        /// </summary>
        bool playerIsThere;
        float angle;
        float angleDirection;
        Vector3 stationaryMovementCenter;
        /// <summary>
        /// Position at the moment of touch; StopLockingUpgradeAndHolo eases back to it.
        /// </summary>
        Vector3 currentMovingCenter;
        #endregion

        void Awake()
        {
            // These components are fetched in Awake, so Open and Pickable can be used right after
            // instantiation, before Start.
            animator = GetComponent<SimpleAnimator>();
            tinter = GetComponent<TintScript>();
        }

        void Start()
        {
            if (upgrade == null)
            {
                upgrade = new Upgrade(UpgradeType.DamageBonus, 0.1f, -9999f);
            }

            tinter.SetTint(Upgrade.GetTint(upgrade.type));

            // bonus panel
            var go = GameObject.Instantiate(panelPrefab.gameObject) as GameObject;
            go.SetActive(false);
            go.transform.parent = GameUI.instance.bonusWidgetParent;
            go.transform.localScale = Vector3.one;
            ui = go.GetComponent<UpgradeWidget>();
            ui.SetTint(upgrade);
            ui.gameObject.SetActive(false);

            // move
            stationaryMovementCenter = transform.position;
            currentMovingCenter = transform.position;
            angle = 0f;
            // Mathf.Sign gives 1 for 0, so the direction is always +1 or -1.
            angleDirection = Mathf.Sign(UnityEngine.Random.Range(-1f, 1f));


            if (debugMode)
            {
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Game")
                {
                    this.Pickable = true;
                    Open();
                    if (debugDestruction)
                    {
                        CloseAndDestroy(1f);
                    }
                }
            }
        }


        void Update()
        {
            // keep text on screen
            if (ui != null)
            {
                if (Pickable)
                {
                    // Show runs once, on the first frame the pickup is Pickable while the widget
                    // is still inactive.
                    if (!ui.gameObject.activeInHierarchy)
                    {                        
                        ui.gameObject.SetActive(true);
                        ui.Show(upgrade);
                    }

                    GameObject go = ui.gameObject;
                    // The widget follows the orbit center rather than the moving sprite, 0.152
                    // below it at z 0.
                    Vector3 pos = UICamera.mainCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(stationaryMovementCenter));
                    pos.y -= 0.152f;
                    pos.z = 0f;
                    go.transform.position = pos;
                }
            }

            // keep moving
            if (moveStationary && (!playerIsThere))
            {
                // Steps of 0.02 radians on a circle of radius 0.02 units complete one loop in
                // about 314 frames. The position is rebuilt from the center each frame, so it does
                // not drift.
                angle += 0.02f * angleDirection;
                float x = 0.02f * Mathf.Cos(angle);
                float y = 0.02f * Mathf.Sin(angle);
                this.transform.position = stationaryMovementCenter + new Vector3(x, y);
            }
        }

        protected override void OnDestroy()
        {
            // The base call marks the object destroyed before running HideContent, so HideContent
            // does nothing here.
            base.OnDestroy();

            if (!SteredennGameScript.IsQuitting)
            {
                if (ui != null)
                {
                    Destroy(ui.gameObject);
                }
            }
        }

        #region Public

        public event Action OnPick;
        public event Action OnPickAnimationEnded;

        public override void Picked(PlayerScript player)
        {
            if (!opened)
            {
                // picked stays false, so the upgrade can still be picked once it is opened.
                return;
            }

            picked = true;
            this.moveStationary = false;
            if (ui != null)
            {
                ui.Hide();
            }
            // Subscribers to OnPick run before the unlock is saved and before the upgrade is
            // applied.
            EventEx.Raise(OnPick);

            // save
            GameSaveHandler.Save.unlocks.UnlockUpgrade(upgrade.type);

            // the run owns it from now on
            UpgradesListScript.instance.upgrades.Add(upgrade);
            upgrade.ApplyUpgrade();

            StartCoroutine(PickedAnimation(player));
        }

        IEnumerator PickedAnimation(PlayerScript player)
        {
            // move player toward upgrade
            var playerPositionModifier = new Vector3(0.03f, -0.01f);
            // Controls stay locked until the callback passed to UpgradePickedAnimation.
            player.LockControls(true);
            Vector3 pStart = player.transform.position;
            Vector3 pEnd = transform.position + playerPositionModifier;
            StartCoroutine(Interpolators.Curve(Interpolators.EaseOutCurve, 0f, 1f, 0.50f, s =>
            {
                player.transform.position = Vector3.Lerp(pStart, pEnd, s);
            }));

            yield return new WaitForSeconds(0.5f);

            animator.Play("pickstart", true, true);
            StartCoroutine(Timer.Start(0.15f, () =>
            {
                SoundsBank.PlayOneShot(SoundsList.UpgradeTransformStart, player.transform);
            }));

            // Carries both to (-2, 0) over 1.5 s with the player kept at the same offset; the
            // following wait of 1.75 s outlasts this curve by 0.25 s.
            StartCoroutine(Interpolators.Curve(Interpolators.EaseOutCurve, transform.position, new Vector3(-2f, 0f), 1.50f, s =>
            {
                player.transform.position = s + playerPositionModifier;
                transform.position = s;
            }));

            yield return new WaitForSeconds(0.5f + 1.25f);

            // turn upgrade toward background, then show bursting upgrade
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            // Flipping the sign sends the sprite to the other side of the sorting order, for
            // example from 5 to -5.
            sprite.sortingOrder = -sprite.sortingOrder;
            animator.Play("pickend", true, true, (a) =>
            {
                animator.Play("end");
            });

            StartCoroutine(Timer.Start(0.5f, () =>
            {
                SoundsBank.PlayOneShot(SoundsList.UpgradeTransformEnd, player.transform);
            }));

            yield return new WaitForSeconds(2.18f);

            // Flash
            SoundsBank.PlayOneShot(SoundsList.UpgradeFlashIn, player.transform);
            SpecialEffectsBank.Create("FlashUpgrade", player.transform.position);
            yield return new WaitForSeconds(0.45f);

            // Player take new upgrade:
            player.UpgradePickedAnimation(() =>
            {
                player.LockControls(false);
                EventEx.Raise(OnPickAnimationEnded);
                Destroy(gameObject);
            });
            // Deactivating the object stops this coroutine, while the object itself survives until
            // the player's animation callback destroys it, about 4.9 s after Picked started.
            gameObject.SetActive(false);
        }

        public override void DisplayContent()
        {
            // if we are here, we stop the locking procedure
            base.StopCoroutine("StopLockingUpgradeAndHolo");


            playerIsThere = true;

            currentMovingCenter = transform.position;
            // The upgrade eases to the orbit center in 0.2 s while the orbit is paused.
            StartCoroutine(Interpolators.Linear(transform.position, stationaryMovementCenter, 0.2f, (step) => {
                transform.position = step;
            }));

            // effects
            ui.ShowHolo();
            SoundsBank.PlayOneShot(SoundsList.UpgradeTouched, transform);
        }

        public override void HideContent()
        {
            // Skipped during destruction, when the widget may already be gone.
            if (!destroyed)
            {
                base.StartCoroutine("StopLockingUpgradeAndHolo");
                ui.HideHolo();
            }
        }

        IEnumerator StopLockingUpgradeAndHolo()
        {
            // The enumerator from Interpolators.Linear is returned so that the by-name
            // StartCoroutine runs it. It eases back over 0.35 s, and the orbit resumes only when
            // it ends.
            return Interpolators.Linear(stationaryMovementCenter, currentMovingCenter, 0.35f, (step) => {
                transform.position = step;
            }, ()=> {
                playerIsThere = false;
            });
        }


        public void Open()
        {
            opened = true;
            animator.Play("load", true, true);
            // After "load" plays, "loaded" becomes the default animation.
            animator.SetDefault("loaded");
        }

        public void Close()
        {
            opened = false;
            // After a pick, the pick sequence keeps control of the animator.
            if (!picked)
            {
                animator.Play("unload", true, true);
                animator.SetDefault("default");
            }

            this.moveStationary = false;
        }

        public void CloseAndDestroy(float delay)
        {
            if (picked)
            {
                // A picked upgrade ignores this call, leaving its own sequence to destroy it.
                return;
            }

            this.Pickable = false;
            this.ui.Hide();

            // Destruction comes delay + 1.35 s after the call: the upgrade closes after delay, the
            // explosion spawns 0.75 s later unless it was picked meanwhile, and Destroy runs 0.6 s
            // after that.
            StartCoroutine(Timer.Start(delay, () => {
                if (opened)
                {
                    Close();
                }

                StartCoroutine(Timer.Start(0.75f, () =>
                {
                    if (!picked)
                    {
                        SpecialEffectsBank.Create("AnneauUpgrade-Explosion", transform.position + new Vector3(0.159f, 0f));
                    }
                    Destroy(gameObject, 0.6f);
                }));
            }));
        }

        public override bool Enabled { get { return Pickable; } }
        #endregion


        #region Additional stuff
        bool _pickable = false;
        public bool Pickable
        {
            get { return _pickable; }
            set {
                _pickable = value;
                if (_pickable)
                {
                    // Each true assignment recaptures the orbit center at the current position.
                    // Setting it false does not stop an orbit that is already running.
                    stationaryMovementCenter = transform.position;
                    moveStationary = true;
                }
            }
        }
        #endregion
    }
}
