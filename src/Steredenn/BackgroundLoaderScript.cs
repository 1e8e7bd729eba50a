/*
 * Keeps one live background under this object and runs the timed hyperspace transition that swaps
 * it for the next one. Start adopts or creates the first backdrop, and ChangeLevel chains the
 * transition phases through callbacks: black bars and player placement, stretching and scrolling
 * away the old scene, the lightspeed effect, then ClearScene and a new background sliding in, and
 * finally unlocking the player. The phases share lightSpeed, whiteFlash, rgbSplit, effectsToDelete
 * and backgroundObject, so each relies on fields set by an earlier one. CreateBackground draws
 * normal backdrops from the bank without repeats until all have been used, and reports each result
 * through OnBackgroundLoaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class BackgroundLoaderScript : MonoBehaviour
    {
        /// <summary>
        /// Raised at the end of every CreateBackground call with CurrentBackground, which keeps its
        /// previous value if no backdrop could be selected.
        /// </summary>
        public event Action<BackgroundScript> OnBackgroundLoaded;

        /// <summary>
        /// Prefabs kept outside the rotation: boss for boss levels, intro for level 1 of the first
        /// run, loop for the intro slot on later runs. They are also the fallback matches for
        /// firstEnv.
        /// </summary>
        [Header("Special backgrounds")]
        public BackgroundScript bossBackground;
        public BackgroundScript introBackground;
        public BackgroundScript loopBackground;

        /// <summary>
        /// Name of the backdrop for the very first normal pick (while usedBackgrounds is empty),
        /// compared case-insensitively; an empty value makes that pick random.
        /// </summary>
        public string firstEnv = "Environnement02";

        /// <summary>
        /// debugChanges makes Update start a level change 3 s after each one ends; debugLoop makes
        /// new backgrounds scroll 20 times faster; forcePreScroll replaces the random start offset
        /// of the first background; forceBoss makes those debug changes pick the boss background.
        /// </summary>
        [Header("DEBUG")]
        public bool debugChanges;
        public bool debugLoop;
        public bool forcePreScroll;
        public float forcePreScrollValue;
        public bool forceBoss;

        /// <summary>
        /// Normal backdrops from BackgroundBank that the rotation picks from.
        /// </summary>
        private List<BackgroundScript> backgrounds;
        /// <summary>
        /// Backdrops in the order they were first used. Once it holds as many entries as the bank,
        /// CreateBackground takes the oldest and re-queues it, so the rotation repeats that order.
        /// </summary>
        private Queue<BackgroundScript> usedBackgrounds = new Queue<BackgroundScript>();

        /// <summary>
        /// Warp star effects spawned by the lightspeed phase and removed again by ClearScene.
        /// </summary>
        private List<SpecialEffectScript> effectsToDelete;

        /// <summary>
        /// Lower bound for a new background's random horizontal start offset: Start draws between
        /// -10 and 5, ChangePhaseNewBackground between -10 and 0.
        /// </summary>
        private float maximumPreScrolling = -10f;
        /// <summary>
        /// Root of the background on screen. CreateBackground replaces it, so the old-background
        /// phase copies it into a local before that happens.
        /// </summary>
        private GameObject backgroundObject;

        private PlayerScript player;
        private IntroScript intro;

        /// <summary>
        /// Set from debugChanges; Update consumes it so only one debug change is scheduled at a
        /// time.
        /// </summary>
        private bool forceChange;

        /// <summary>
        /// Phase timings in seconds. The first phase hands over after max(blackBarDuration,
        /// placePlayerTime) = 1 s.
        /// </summary>
        private const float blackBarDuration = 1f;
        private const float placePlayerTime = 0.5f;
        private const float oldBackgroundScrollingTime = 0.65f;
        private const float lightSpeedWaitTime = 0.4333333f;
        /// <summary>
        /// Time from the start of the old-background phase to the lightspeed flash: 0.65 + 0.4333 ≈
        /// 1.083 s. The sprite stretch ends and the Doppler effect begins at that same moment.
        /// </summary>
        private const float newBackgroundWaitTime = oldBackgroundScrollingTime + lightSpeedWaitTime;
        private const float newBackgroundScrollingTime = 0.65f;
        private const float dopplerEffectDuration = 0.5f;

        /// <summary>
        /// Set in the lightspeed phase; the new-background phase turns its looping off.
        /// </summary>
        private BackgroundScrollingScript lightSpeed;
        /// <summary>
        /// Flash on screen: the flash-in from the lightspeed phase, swapped for the flash-out by
        /// the new-background phase and destroyed by the end phase.
        /// </summary>
        private SpecialEffectScript whiteFlash;

        /// <summary>
        /// RGB split on the main camera, fetched on first use by the Doppler methods.
        /// </summary>
        private CC_RGBSplit rgbSplit;
        private const float targetRGBSplitAmount = 60f;

        public BackgroundScript CurrentBackground { get; private set; }

        /// <summary>
        /// True from a started ChangeLevel until ChangePhaseEndAnimation; ChangeLevel calls made
        /// meanwhile are ignored.
        /// </summary>
        bool isAnimating;
        /// <summary>
        /// Real time at which the current change began, used only for the duration log.
        /// </summary>
        float animationStartTime;

        /// <summary>
        /// Sets up the first background in one of three ways: it reuses the intro's background if
        /// an IntroScript exists, adopts a BackgroundScript already in the scene, or instantiates
        /// one.
        /// </summary>
        void Start()
        {
            backgrounds = BackgroundBank.GetBackgrounds();

            // An empty bank is only logged here.
            if (backgrounds.Count == 0)
            {
                Logger.LogError("BACKGROUND - No backgrounds found!", "red");
            }

            intro = FindObjectOfType<IntroScript>();
            if (intro == null)
            {
                var firstBackground = FindObjectOfType<BackgroundScript>();
                if (firstBackground != null)
                {
                    backgroundObject = firstBackground.gameObject;
                    // Parented under the loader so the loader's GetComponentsInChildren calls
                    // during a change reach its scrolling parts.
                    backgroundObject.transform.parent = transform;
                    
                }
                else
                {
                    // First background
                    bool isIntro = false;

                    if (LevelGenerator.Instance != null)
                    {
                        // Level 1 gets the intro (or loop) background with no pre-scroll.
                        isIntro = LevelGenerator.Instance.Level == 1;
                    }

                    float preScrolling = 0f;
                    if (!isIntro)
                    {
                        if (forcePreScroll)
                        {
                            preScrolling = forcePreScrollValue;
                        }
                        else
                        {
                            // Start offset between -10 and 5 world units.
                            preScrolling = UnityEngine.Random.Range(maximumPreScrolling, 5f);
                        }
                    }

                    CreateBackground(isIntro, false, preScrolling);
                }
            }
            else
            {
                backgroundObject = intro.background;
            }

            // Starts the debug change loop when debugChanges is set.
            forceChange = debugChanges;
        }

        void Update()
        {
            if (forceChange)
            {
                forceChange = false;
                // After 3 s a change runs, and its end callback sets forceChange again. If
                // ChangeLevel returns without running its chain (no player, or a change already
                // running), the callback never fires and the loop stops.
                StartCoroutine(Timer.Start(3f, () =>
                {
                    ChangeLevel(false, forceBoss, null, () =>
                    {
                        forceChange = true;
                    });
                }));
            }
        }

        /// <summary>
        /// Chooses a backdrop, instantiates it at horizontal position x under the loader and makes
        /// it current. Priority: intro flag, then boss flag, then an unused bank backdrop, then the
        /// oldest used one.
        /// </summary>
        void CreateBackground(bool intro, bool boss, float x)
        {
            BackgroundScript bg = null; 
            // Intro / Boss
            if (intro)
            {
                // Intro Background
                bg = introBackground;

                if (LevelGenerator.Instance != null)
                {
                    // Later runs show the loop backdrop in place of the intro one.
                    if (LevelGenerator.Instance.Run > 1)
                    {
                        // Come back to first background!
                        bg = loopBackground;
                    }
                }
            }
            else if (boss)
            {
                // Boss Background
                bg = bossBackground;
            }
            else if (backgrounds.Count > usedBackgrounds.Count)
            {
                // Select avoiding already used by loop
                var pool = new List<BackgroundScript>();
                // Bank backdrops not yet queued; with A, B, C in the bank and B queued, the pool
                // is A and C.
                pool.AddRange(backgrounds.Where(b => !usedBackgrounds.Contains(b)));

                // Only the first normal pick honours firstEnv.
                if (!String.IsNullOrEmpty(firstEnv) && usedBackgrounds.Count == 0)
                {
                    bg = backgrounds.Where(b => b.name.Equals(firstEnv, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    if (bg == null)
                    {
                        // These checks run in sequence, so if several special backdrops share the
                        // name, loop wins over intro, which wins over boss.
                        if (bossBackground.name.Equals(firstEnv, StringComparison.CurrentCultureIgnoreCase))
                        {
                            bg = bossBackground;
                        }
                        if (introBackground.name.Equals(firstEnv, StringComparison.CurrentCultureIgnoreCase))
                        {
                            bg = introBackground;
                        }
                        if (loopBackground.name.Equals(firstEnv, StringComparison.CurrentCultureIgnoreCase))
                        {
                            bg = loopBackground;
                        }

                        if (bg == null)
                        {
                            Logger.LogError("BACKGROUND - Missing " + firstEnv, "red");
                        }
                    }
                }
                else
                {
                    bg = pool[GameRandom.Range(0, pool.Count)];
                }
            }
            else
            {
                // Every bank backdrop has been used, so the oldest is taken. It is enqueued again
                // below, so a queue of B, A, C keeps yielding B, A, C, B…
                bg = usedBackgrounds.Dequeue();
            }

            if (bg != null)
            {
                CurrentBackground = bg;
                // Boss, intro and loop backdrops are never queued, so they never take part in the
                // no-repeat rotation.
                if (!boss && !intro)
                {
                    usedBackgrounds.Enqueue(bg);
                }

                var go = Instantiate(bg.gameObject);

                if (go != null)
                {
                    // Only x is set; y and z keep the prefab's values.
                    go.transform.position = new Vector3(x, go.transform.position.y, go.transform.position.z);
                    go.transform.parent = transform;
                }

                backgroundObject = go;

                // Change start position of background parts
                var scrollings = backgroundObject.GetComponentsInChildren<BackgroundScrollingScript>();
                foreach (var s in scrollings)
                {
                    // Every scrolling part of the new instance records the start offset.
                    s.zeroPosition = new Vector3(x, 0f, 0f);
                    if (debugLoop)
                    {
                        // Both the live speed and the stored speed field are multiplied.
                        s.SetSpeed(s.speed * 20f);
                        s.speed *= 20f;
                    }
                }
            }
            else
            {
                Logger.LogError("BACKGROUND - No background selected?!", "red");
            }

            // Raised even when no backdrop was found.
            EventEx.Raise(OnBackgroundLoaded, CurrentBackground);
        }

        // Funtion called externally to change the current level :)
        public void ChangeLevel(bool pickIntroBackground, bool pickBossBackground, Action animationMiddleCallback, Action animationEndCallback)
        {
            // A second call during a change returns without invoking either callback.
            if (isAnimating)
            {
                return;
            }

            animationStartTime = Time.realtimeSinceStartup;

            //set player
            player = PlayerManagerScript.Player1;

            // Without a player nothing happens and neither callback ever runs. Otherwise the
            // phases last about 1 s (bars and player), 0.65 s (old background), 0.433 s plus 1 s
            // (lightspeed), and 0.65 s (new background slide), roughly 3.7 s in total.
            if (player != null)
            {
                isAnimating = true;
                // White Background animation
                ChangePhaseBlackbarsAndPlayer(() =>
                {
                    MusicPlayer.SetMusicSpeed(1f, true);
                    // Old Background lost the stars!
                    ChangePhaseOldBackgroundEffect(() =>
                    {
                        // LightSpeed!
                        ChangePhaseLightspeedEffect(lightSpeedWaitTime, () =>
                        {
                            // Clear Scene
                            ClearScene();

                            // Runs after ClearScene and before the new background exists, while
                            // the flash-in is still up.
                            if (animationMiddleCallback != null)
                            {
                                animationMiddleCallback.Invoke();
                            }

                            MusicPlayer.SetWhiteNoise(false);
                            MusicPlayer.PlayBossDeathEffect(false);

                            // New Background Appear!
                            MusicPlayer.SetTransition(false, true);
                            MusicPlayer.PlayRadioEffect(false);
                            ChangePhaseNewBackground(pickIntroBackground, pickBossBackground, newBackgroundScrollingTime, () =>
                            {
                                // finished animation :)
                                ChangePhaseEndAnimation(animationEndCallback);
                            });
                        });
                    });
                });
            }
        }

        #region Animation Phases
        // First step of animation (playing activation :D)
        void ChangePhaseBlackbarsAndPlayer(Action callback)
        {
            Logger.Log("BACKGROUND - Changing...", "default");

            var gameUI = FindObjectOfType<GameUI>();
            // Requires a GameUI in the scene.
            gameUI.warningPanel.ShowBlackBars(false);

            // Callback after second phase
            StartCoroutine(Timer.Start(Mathf.Max(blackBarDuration, placePlayerTime), () =>
            {
                // Fires at max(1, 0.5) = 1 s, independent of the player tween; the warp itself
                // starts at 0.5 + 0.35 = 0.85 s.
                if (callback != null)
                {
                    callback.Invoke();
                }
            }));

            // Destroy destructable shots
            var shotList = FindObjectsOfType<ShotScript>();
            // Shots not marked destructable are left here and in ClearScene.
            foreach (var shot in shotList)
            {
                if (shot != null && shot.destructable)
                {
                    shot.DestroyShotProperly(false);
                }
            }

            // Lock player controls
            player.LockControls();

            //position player
            Vector3 playerPosition = player.transform.position;
            Vector3 targetPosition = new Vector3(-3f, 0f, 0f);

            float animDuration = placePlayerTime; // Faster than blackbars!

            // The start position is captured once, and the ease-in-out curve moves the player from
            // it to (-3, 0, 0) in 0.5 s.
            StartCoroutine(Interpolators.Curve(Interpolators.EaseInOutCurve, 0f, 1f, animDuration, (float step) =>
            {
                player.transform.position = Vector3.Lerp(playerPosition, targetPosition, step);
            }, () =>
            {
                player.PrepareWarp();
                // Do the warp
                StartCoroutine(Timer.Start(0.35f, () =>
                {
                    player.StartWarp();
                    MusicPlayer.SetTransition(true, true);
                    MusicPlayer.PlayRadioEffect();
                }));
            }));
        }

        // Second Step of animation (Deacreasing old background)
        void ChangePhaseOldBackgroundEffect(Action callback)
        {
            // Notify backgrounds that hyperspace started
            foreach (var background in FindObjectsOfType<BackgroundScript>())
            {
                if (background != null)
                {
                    // Gives BackgroundScript subclasses a hook; the base method does nothing.
                    background.HyperspaceStarted();
                }
            }

            foreach (var spriteRenderer in FindObjectsOfType<SpriteRenderer>())
            {
                if (spriteRenderer.sortingLayerName == "Background" || spriteRenderer.sortingLayerName == "Stars")
                {
                    if (spriteRenderer != null)
                    {
                        // Only show sprite renderers in camera frame (so it doesn't disapear before the end of the level ):
                        if (!spriteRenderer.IsVisibleFrom(Camera.main))
                        {
                            spriteRenderer.gameObject.SetActive(false);
                        }
                    }
                }

                // All sprite renderers become bigger 
                if (spriteRenderer.tag != "Player")
                {
                    var deformTransform = spriteRenderer.transform;
                    var deformScale = deformTransform.localScale;

                    // Every sprite not tagged Player, not just background ones, is stretched to
                    // five times its x scale over about 1.083 s. The null check covers objects
                    // destroyed before the tween ends.
                    StartCoroutine(Interpolators.Linear(deformScale.x, deformScale.x * 5f, newBackgroundWaitTime, (float x) =>
                    {
                        if (deformTransform != null)
                        {
                            deformTransform.localScale = new Vector3(x, deformTransform.localScale.y, deformTransform.localScale.z);
                        }
                    }));
                    var moveScript = spriteRenderer.GetComponent<MoveScript>();
                    if (moveScript != null)
                    {
                        // all forward (not backward!)
                        moveScript.direction = new Vector2(-1f, 0f);
                        // Speed is zeroed while interpolation is off, and interpolation is
                        // switched on again before the target speed is set: 25 for sprites with a
                        // Rigidbody2D, 0.25 for the rest.
                        moveScript.interpolateSpeed = false;
                        moveScript.speed = 0f;
                        moveScript.interpolateSpeed = true;

                        if (spriteRenderer.GetComponent<Rigidbody2D>() == null)
                        {
                            moveScript.speed = 0.25f;
                        }
                        else
                        {
                            moveScript.speed = 25f;
                        }
                    }
                }
            }

            // Stops recycling on every scrolling part under the loader, so parts that leave the
            // screen are no longer moved to the far end.
            foreach (var scrolling in GetComponentsInChildren<BackgroundScrollingScript>())
            {
                scrolling.isLooping = false;
            }

            // Save old background for later deletion!
            var oldBackground = backgroundObject;
            // The old root needs its own scrolling script to accelerate; one with speed 0 is added
            // when it is missing.
            var oldScrolling = oldBackground.GetComponent<BackgroundScrollingScript>();
            if (oldScrolling == null)
            {
                oldScrolling = oldBackground.AddComponent<BackgroundScrollingScript>();
                oldScrolling.speed = 0f;
            }
            oldScrolling.isLooping = false;

            // Fires at 1.083 s, the same moment the lightspeed phase creates its flash.
            StartCoroutine(Timer.Start(newBackgroundWaitTime, () =>
            {
                DopplerEffect();
            }));

            // Accelerate old background until the end of the animation
            StartCoroutine(Interpolators.Linear(0f, 1f, oldBackgroundScrollingTime, (float step) =>
            {
                oldScrolling.SetSpeed(Mathf.Lerp(oldScrolling.speed, 2f, step));
            }, () =>
            {
                // The lightspeed phase starts here, 0.65 s into this phase.
                if (callback != null)
                {
                    callback.Invoke();
                }

                // Destroys the old root 2 s later through the captured local, because
                // backgroundObject will point at the new background by then. That is about 0.57 s
                // after the new background appears, while it is still sliding in.
                StartCoroutine(Timer.Start(2f, () =>
                {
                    if (oldBackground != null)
                    {
                        Destroy(oldBackground);
                    }
                }));
            }));
        }

        //Third step of animation (lightspeed)
        void ChangePhaseLightspeedEffect(float timeBeforeLightspeed, Action callback)
        {
            // Launch fake stars effect on screen
            effectsToDelete = new List<SpecialEffectScript>();

            // Twelve warp stars, each small or large with equal chance (Range(0, 2) yields 0 or
            // 1), at random positions. They are recorded so ClearScene can remove them.
            for (int i = 0; i < 12; i++)
            {
                var fakeName = String.Empty;
                if (UnityEngine.Random.Range(0, 2) % 2 == 0)
                {
                    fakeName = "WarpSmall";
                }
                else
                {
                    fakeName = "WarpLarge";
                }
                Vector2 original = RandomEx.GetVector2(-6f, 6f, -4f, 4f);
                var warpEffect = SpecialEffectsBank.Create(fakeName, original);
                effectsToDelete.Add(warpEffect);
            }

            // Lightspeed at end
            StartCoroutine(Timer.Start(timeBeforeLightspeed, () =>
            {
                // Stored so the next phase can replace and destroy it.
                whiteFlash = SpecialEffectsBank.Create("WhiteFlashIn", Vector3.zero);
                var fx = SpecialEffectsBank.Create("Lightspeed", transform.position, true);
                if (fx != null)
                {
                    lightSpeed = fx.GetComponent<BackgroundScrollingScript>();

                    // The callback, and with it the rest of the level change, runs only when the
                    // Lightspeed effect exists and carries a BackgroundScrollingScript.
                    if (lightSpeed != null)
                    {
                        // loop
                        lightSpeed.isLooping = true;

                        // acceleration
                        StartCoroutine(Interpolators.Linear(0f, 1f, 1f, (float step) =>
                        {
                            // Over 1 s the speed moves from 0.5 toward the effect's configured
                            // speed.
                            lightSpeed.SetSpeed(Mathf.Lerp(0.5f, lightSpeed.speed, step));
                        }, () =>
                        {
                            if (callback != null)
                            {
                                callback.Invoke();
                            }
                        }));
                    }
                }
            }));
        }

        // The new background comes!
        void ChangePhaseNewBackground(bool isIntro, bool isBoss, float animationDuration, Action callback)
        {        
            // Start offset between -10 and 0; the background slides to it from 20 units further
            // right. With startPos = -4 it moves from 16 to -4.
            float startPos = GameRandom.Range(maximumPreScrolling, 0f);
            float endPos = startPos + 20f;
            
            // Destroy lightspeed!
            if (lightSpeed != null)
            {
                // Stops recycling, so the lightspeed streaks scroll away.
                lightSpeed.isLooping = false;
            }

            // The flash-out replaces the flash-in; the end phase destroys whichever one is stored.
            var end = SpecialEffectsBank.Create("WhiteFlashOut", Vector3.zero);
            if (whiteFlash != null)
            {
                Destroy(whiteFlash.gameObject);
            }
            whiteFlash = end;

            // Creating new Background - Beware the pre-scrolling!
            CreateBackground(isIntro, isBoss, startPos);
            // CreateBackground above placed the new root at startPos, which also became each
            // part's zeroPosition; the tween below first jumps it to endPos. The player's warp
            // ends in half the slide time, 0.325 s.
            player.EndWarp(animationDuration/2f);

            //Move background!
            StartCoroutine(Interpolators.Linear(endPos, startPos, animationDuration, (float step) =>
            {
                backgroundObject.transform.position = new Vector3(step, backgroundObject.transform.position.y, backgroundObject.transform.position.z);
            }, () =>
            {
                // finished!
                if (callback != null)
                {
                    callback.Invoke();
                }
            }));

            // Active background and star sprites under the loader shrink from an x scale of 2 back
            // to their current scale over the same 0.65 s. This also matches the old background
            // while it still exists.
            foreach (var spriteRenderer in GetComponentsInChildren<SpriteRenderer>())
            {
                if (spriteRenderer.sortingLayerName == "Background" || spriteRenderer.sortingLayerName == "Stars")
                {
                    var deformTransform = spriteRenderer.transform;
                    var deformScale = deformTransform.localScale;

                    // Getting bigger!
                    StartCoroutine(Interpolators.Linear(2f, deformScale.x, animationDuration, (float x) =>
                    {
                        if (deformTransform != null)
                        {
                            deformTransform.localScale = new Vector3(x, deformTransform.localScale.y, deformTransform.localScale.z);
                        }
                    }));
                }
            }

            // Undoes the RGB split while the background slides in.
            ReverseDopplerEffect();
        }

        /// <summary>
        /// Last phase: returns control, hides the bars and removes the flash-out. It clears
        /// isAnimating before the end callback, so the callback may start another change.
        /// </summary>
        void ChangePhaseEndAnimation(Action callback)
        {
            if(player != null)
            {
                player.LockControls(false);
            }

            // Hide blackbars
            var gameUI = FindObjectOfType<GameUI>();
            gameUI.warningPanel.HideBlackBars();

            // End White flash bug for hyperspace = black space (lol)
            if (whiteFlash != null)
            {
                Destroy(whiteFlash.gameObject);
            }

            var animationDuration = Time.realtimeSinceStartup - animationStartTime;
            isAnimating = false;
            Logger.Log("BACKGROUND - Changing DONE in " + animationDuration + " sec", "default");

            if(callback != null)
            {
                callback();
            }
        }
        #endregion

        #region Doppler Effect
        /// <summary>
        /// Ramps the camera's RGB split from 0 to 60 over 0.5 s and passes the same value to
        /// MusicPlayer.SetMusicSpeed. It only logs an error if the camera lacks CC_RGBSplit.
        /// </summary>
        void DopplerEffect()
        {
            if (rgbSplit == null)
            {
                rgbSplit = Camera.main.gameObject.GetComponent<CC_RGBSplit>();
            }

            if (rgbSplit != null)
            {
                rgbSplit.enabled = true;
                rgbSplit.amount = 0f;

                StartCoroutine(Interpolators.Linear(0f, targetRGBSplitAmount, dopplerEffectDuration, (float step) =>
                {
                    rgbSplit.amount = step;
                    MusicPlayer.SetMusicSpeed(step, true);
                }));
            }
            else
            {
                Logger.LogError("Missing CC_RGBSplit script on Main camera for Doppler effect!", "red");
            }
        }

        /// <summary>
        /// Mirror of DopplerEffect in half the time: 60 down to 0 over 0.25 s, then the split is
        /// disabled and music speed returns to 1.
        /// </summary>
        void ReverseDopplerEffect()
        {
            if (rgbSplit == null)
            {
                rgbSplit = Camera.main.gameObject.GetComponent<CC_RGBSplit>();
            }

            if (rgbSplit != null)
            {
                rgbSplit.enabled = true;
                rgbSplit.amount = targetRGBSplitAmount;

                StartCoroutine(Interpolators.Linear(targetRGBSplitAmount, 0f, dopplerEffectDuration / 2f, (float step) =>
                {
                    rgbSplit.amount = step;
                    MusicPlayer.SetMusicSpeed(step, true);
                }, () =>
                {
                    rgbSplit.enabled = false;
                    MusicPlayer.SetMusicSpeed(1f, true);
                }));
            }
            else
            {
                Logger.LogError("Missing CC_RGBSplit script on Main camera for Doppler effect!", "red");
            }
        }
        #endregion

        #region ClearLevel
        /// <summary>
        /// Runs once the lightspeed effect has fully accelerated. It removes the intro, enemies,
        /// destructable shots and triggers, every special effect not flagged
        /// dontDestroyOnLevelChange, cosmetic events, and the warp stars.
        /// </summary>
        void ClearScene()
        {
            // destroy intro background and bridge effect
            if (intro != null)
            {
                Destroy(intro.gameObject);
            }

            // Disable RGB effect
            if (rgbSplit != null)
            {
                // The Doppler ramp ended 0.5 s earlier; ReverseDopplerEffect re-enables the split
                // at 60 when the new background appears.
                rgbSplit.enabled = false;
                rgbSplit.amount = 0f;
            }

            // Enemies
            var enemyList = FindObjectsOfType<GenericEnemyScript>();
            foreach (var enemy in enemyList)
            {
                if (enemy != null)
                {
                    Destroy(enemy.gameObject);
                }
            }

            // Enemy shots
            var shotList = FindObjectsOfType<ShotScript>();
            foreach (var shot in shotList)
            {
                if (shot != null && shot.destructable)
                {
                    shot.DestroyShotProperly(false);
                }
            }

            // Triggers
            var triggerList = FindObjectsOfType<TriggerScript>();
            foreach (var trigger in triggerList)
            {
                if (trigger != null)
                {
                    Destroy(trigger.gameObject);
                }
            }

            // Special law : only the white flash can exist.
            var specialeffects = FindObjectsOfType<SpecialEffectScript>();
            foreach (var e in specialeffects)
            {
                // Effects flagged dontDestroyOnLevelChange survive; the others are removed through
                // SpecialEffectsBank.
                if (e != null && !e.dontDestroyOnLevelChange)
                {
                    SpecialEffectsBank.Remove(e);
                }
            }

            var cosmeticEvents = FindObjectsOfType<CosmeticEventScript>();
            foreach (var e in cosmeticEvents)
            {
                // Cosmetic events use their own hyperspace teardown rather than Destroy.
                e.DestroyEventForHyperspace();
            }

            // Delete old FX
            if (effectsToDelete != null)
            {
                foreach (var effect in effectsToDelete)
                {
                    SpecialEffectsBank.Remove(effect);
                }
            }
        }
        #endregion
    }
}
