/*
 * Displays today's daily run. On each enable it clears the panel and asks the daily run service
 * for the player's score. It then shows either the day's rules (no score yet, so play is allowed)
 * or the player's rank and score (already played, so a countdown replaces the play label), and
 * after that requests the top ten as clones of a template line. Update blinks the loading text
 * until the answer arrives and refreshes the countdown once per second while play is locked.
 * Starting hides the panel, stores the daily parameters, fades to black and loads the game scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Controls the daily run panel
    /// </summary>
    public class DailyRunPanel : PopoverPanel
    {
        [Header("Views")]
        public UIWidget tableView;
        public UIWidget startView;

        [Header("Buttons")]
        public ButtonPadWidget startButton;
        public ButtonPadWidget backButton;

        [Header("Labels")]
        public UILabel resultLabel;
        public UILabel startLabel;

        [Header("Lines")]
        public GameObject linesContainer;
        public ScoreLineWidget currentPlayer;
        public GameObject lineModel;

        [Header("Misc")]
        public OverlayPanel overlayPanel;

        private DailyrunService service;
        /// <summary>
        /// True once the score callback has run; until then Update keeps the result label blinking.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// True when the service returned no entry for the player, meaning today's run can still be
        /// started; it gates TriggerStart and the per-second countdown.
        /// </summary>
        private bool isAuthorized;
        /// <summary>
        /// Spawned score lines, kept so they can be destroyed before the next fill.
        /// </summary>
        private List<GameObject> currentLines = new List<GameObject>();
        private float cooldown = 1f;
        private Blinker loadingBlinker = new Blinker(0.03f);

        public void Awake()
        {
            // The template line stays hidden; only the clones made by CreateLine are shown.
            lineModel.gameObject.SetActive(false);
        }

        public override void Update()
        {
            base.Update();
            cooldown -= Time.deltaTime;
            // The cooldown is reset to 1 s whether or not the counter was refreshed, so the
            // countdown label updates about once per second while play is not authorized.
            if (cooldown <= 0f)
            {
                if (!isAuthorized)
                {
                    RefreshCounter();
                }
                cooldown = 1f;
            }
            if (!isLoaded)
            {
                loadingBlinker.Update(resultLabel);
            }
        }

        public void OnEnable()
        {
            // Old lines are destroyed and the start button, list and player row hidden before the
            // new request goes out.
            InitEmpty();
            // Nothing from an earlier visit counts until this visit's answer arrives.
            isLoaded = false;
            isAuthorized = false;

            service = GameServices.DailyrunService;
            // The reply arrives through OnDailyScoreRetrieved, which also triggers the top-ten
            // request.
            service.GetDailyScore(OnDailyScoreRetrieved);
        }

        public override void Show(Action onComplete)
        {
            StartCoroutine(AnimateForward(onComplete));
        }

        public override void Hide(Action onComplete)
        {
            StartCoroutine(AnimateReverse(onComplete));
        }

        #region Init

        private void InitEmpty()
        {
            CleanResults();
            SetLabelWithKey(resultLabel, "Daily_Panel_Loading", true);
            startButton.gameObject.SetActive(false);
            linesContainer.gameObject.SetActive(false);
            currentPlayer.gameObject.SetActive(false);
        }

        private void OnDailyScoreRetrieved(LeaderboardEntry entry)
        {
            isLoaded = true;
            // Full alpha is set once here, since from now on Update no longer passes the label to
            // the blinker.
            resultLabel.alpha = 1f;
            // A null entry is read as no score today: the player may play and the label lists
            // today's rules; otherwise it shows rank and points and play stays locked.
            if (entry == null)
            {
                isAuthorized = true;
                FillInfo();
            }
            else
            {
                isAuthorized = false;
                FillResult(entry.rank, entry.points);
            }
            ShowStartButton();
            bool friendsOnly = false;
            // Asks for ten entries from offset 0 across all players; the paging flags are ignored
            // and the player's own entry is passed on for highlighting.
            service.Get(0, 10, friendsOnly, (entries, hasPrevious, hasNext) =>
                ShowTopTen(entries, entry)
                );
        }

        private void ShowTopTen(LeaderboardEntry[] entries, LeaderboardEntry player)
        {
            // The list container appears only when at least one entry came back.
            if (entries.Length > 0)
            {
                linesContainer.gameObject.SetActive(true);
            }
            // -1 stands for no player entry, so the comparison below marks a line only for a real
            // rank.
            int currentRank = -1;
            if (player != null)
            {
                currentRank = player.rank;
                // Ranks above 10 fall outside the list, so the player gets a separate row. For
                // example, rank 14 shows that row and marks none of the ten lines, while rank 3
                // marks the line with rank 3 and the row stays hidden from InitEmpty.
                if (currentRank > 10)
                {
                    currentPlayer.gameObject.SetActive(true);
                    currentPlayer.SetScore(player, true);
                }
            }

            for (int i = 0; i < entries.Length; i++)
            {
                LeaderboardEntry e = entries[i];
                CreateLine(i, e, e.rank == currentRank);
            }

        }

        private void ShowStartButton()
        {
            if (isAuthorized)
            {
                SetLabelWithKey(startLabel, "Daily_Button_Play", true);
            }
            else
            {
                RefreshCounter();
            }
            // A locked start button is drawn at half opacity, and TriggerStart ignores it.
            startView.alpha = isAuthorized ? 1f : 0.5f;
            startButton.gameObject.SetActive(true);
            PlayButton(startButton, true);
        }

        private void RefreshCounter()
        {
            // NextDailyRun is UTC, so it is compared with the UTC clock; whole days count in the
            // hours (26 h shows as 26:00:00).
            TimeSpan current = service.NextDailyRun - DailyrunService.UtcNow();
            // Minutes and seconds are always two digits; for example, 3 h 7 min 42 s left gives
            // "03:07:42".
            string timeString = ((int) current.TotalHours).ToString("00") + ":" + current.Minutes.ToString("00") + ":" + current.Seconds.ToString("00");

            // The time string goes into the localized template as argument {0}.
            string counterString = string.Format(I18n.GetString("Daily_Button_Tomorrow"), timeString) ;
            SetLabel(startLabel, counterString, true);
        }

        private void FillInfo()
        {
            int seed;
            int runs;
            WeaponEnum mainWeapon;
            WeaponEnum secondaryWeapon;
            bool cargo, doubleCargo;
            List<UpgradeType> selectedUpgrades;

            LevelGeneratorParameters.GetDailyParameters(GameServices.DailyrunService.CurrentDaily, out seed, out runs, out mainWeapon, out secondaryWeapon, out cargo, out doubleCargo, out selectedUpgrades);

            // Kept without '#' because NGUI color markup takes the bare hex code inside square
            // brackets.
            string highlightColor = "#ED9301".Replace("#", "");

            // Only the exact combination below counts as a normal day; any other, including an
            // empty but non-null upgrade list, takes the detailed form.
            StringBuilder stringBuilder = new StringBuilder();
            //normal
            if (mainWeapon == WeaponEnum.SMG
                && secondaryWeapon == WeaponEnum.None
                && cargo
                && !doubleCargo
                && selectedUpgrades == null
                && runs == 1)
            {
                stringBuilder.Append(I18n.GetString("Daily_Panel_Normal"));
            }
            else
            {
                //today
                stringBuilder.Append(I18n.GetString("Daily_Panel_Today"));
                // From here each highlighted part is wrapped in a color tag and closed with [-],
                // which returns the label to its previous color.
                stringBuilder.Append(" ");

                //weapons
                stringBuilder.Append("[" + highlightColor + "]");
                stringBuilder.Append(WeaponBank.GetWeapon(mainWeapon).GetName());
                stringBuilder.Append("[-]");

                if (secondaryWeapon != WeaponEnum.None)
                {
                    stringBuilder.Append(" & ");
                    stringBuilder.Append("[" + highlightColor + "]");
                    stringBuilder.Append(WeaponBank.GetWeapon(secondaryWeapon).GetName());
                    stringBuilder.Append("[-]");
                }

                //upgrades
                if (selectedUpgrades != null && selectedUpgrades.Count > 0)
                {
                    stringBuilder.Append(", ");
                    stringBuilder.Append("[" + highlightColor + "]");
                    stringBuilder.Append(string.Format("{0} ", selectedUpgrades.Count));
                    stringBuilder.Append(I18n.GetString("Daily_Panel_Upgrades"));
                    stringBuilder.Append("[-]");
                }

                // Missing cargo is reported before double cargo is considered, so at most one
                // cargo note appears.
                if (!cargo)
                {
                    stringBuilder.Append(", ");
                    stringBuilder.Append(I18n.GetString("Daily_Panel_Cargos"));
                }
                else if (doubleCargo)
                {
                    stringBuilder.Append(", ");
                    stringBuilder.Append(I18n.GetString("Daily_Panel_Double_Cargos"));
                }

                if (runs > 1)
                {
                    stringBuilder.Append(", ");
                    stringBuilder.Append("[" + highlightColor + "]");
                    stringBuilder.Append(I18n.GetString("Daily_Panel_Loop"));
                    // The loop number is runs minus one, so 3 runs displays loop 2.
                    stringBuilder.Append(string.Format(" {0}", runs - 1));
                    stringBuilder.Append("[-]");
                }
            }

            resultLabel.text = stringBuilder.ToString().ToUpper();
        }

        private void FillResult(int rank, long score)
        {
            // n0 adds group separators with no decimals in the current culture; in English,
            // 1234567 becomes 1,234,567.
            string scoreText = string.Format("{0:n0}", score);

            // Rank fills {0} and the formatted score fills {1} of the localized template.
            string result = string.Format(I18n.GetString("Daily_Panel_Result"), rank + "", scoreText);
            resultLabel.text = result.ToUpper();
        }

        private void CleanResults()
        {
            foreach (GameObject go in currentLines)
            {
                // Unity's null check skips lines that were already destroyed elsewhere.
                if (go != null)
                    Destroy(go);
            }
            currentLines.Clear();
        }

        #endregion

        #region Action

        private void StartGame()
        {
            // The panel object is disabled before the 1 s fade to black; the game scene loads only
            // when the fade finishes.
            base.gameObject.SetActive(false);
            LevelGeneratorParameters.SetDailyParameters(GameServices.DailyrunService.CurrentDaily);
            ScreenFader.Fade(FadeMode.FadeOut, 1f, Color.black, false, () =>
            {
                SceneManager.LoadScene("Game");
            });
        }

        /// <summary>
        /// gamepad handling
        /// </summary>
        protected override void OnAction()
        {
            if (UIController.SubmitWasPressed())
            {
                TriggerStart();
            }
            if (UIController.BackWasPressed())
            {
                TriggerBack();
            }
        }

        public void TriggerStart()
        {
            // Only authorized players can start. Hide runs its reverse sequence and then calls
            // StartGame; since StartCoroutine runs the coroutine up to its first wait, the reverse
            // tweens begin before the start button's trigger plays.
            if (isAuthorized)
            {
                Hide(StartGame);
                startButton.Trigger();
            }
        }

        public void TriggerBack()
        {
            backButton.Trigger();
            GoBack();
        }

        #endregion

        #region Animation

        private IEnumerator AnimateForward(Action onComplete)
        {
            RequestOverlay();
            yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.1f));
            TweenAnimator.ActivateAndPlayForward<TweenPosition>(tableView);
            PlayButton(backButton, true);
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private IEnumerator AnimateReverse(Action onComplete)
        {
            TweenAnimator.PlayReverse<TweenPosition>(tableView);
            PlayButton(backButton, false);
            // The start button is active only once the score answer has come back, so before that
            // only the back button is hidden.
            if (startButton.gameObject.activeInHierarchy)
            {
                PlayButton(startButton, false);
            }
            yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.4f));
            DismissOverlay();
            yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.4f));
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private void PlayButton(ButtonPadWidget button, bool forward)
        {
            if (!button.gameObject.activeInHierarchy)
            {
                return;
            }
            if (forward)
            {
                button.Show();
            }
            else
            {
                button.Hide();
            }
        }

        #endregion

        #region helpers
        private void SetLabelWithKey(UILabel label, string key, bool isUpper = true)
        {
            SetLabel(label, I18n.GetString(key), isUpper);
        }

        private void SetLabel(UILabel label, string data, bool isUpper = true)
        {
            label.text = isUpper ? data.ToUpper() : data;
        }

        public void Clean()
        {
            foreach (GameObject go in currentLines)
            {
                if (go != null)
                    Destroy(go);
            }
            currentLines.Clear();
        }

        private void CreateLine(int position, LeaderboardEntry line, bool isCurrentUser)
        {
            GameObject newLine = GameObject.Instantiate(lineModel.gameObject);
            newLine.SetActive(true);
            // Setting transform.parent keeps the world scale, so the template's local scale is
            // copied to make the clone match the template's size.
            newLine.transform.parent = lineModel.transform.parent;
            newLine.transform.localScale = lineModel.transform.localScale;
            // Lines stack downward 30 units apart from the template: position 0 sits on it, and
            // position 3 is 90 units lower.
            newLine.transform.localPosition = new Vector2(lineModel.transform.localPosition.x, lineModel.transform.localPosition.y - position * 30);

            ScoreLineWidget widget = newLine.GetComponent<ScoreLineWidget>();

            widget.SetScore(line, isCurrentUser);

            currentLines.Add(newLine);
        }

        #endregion

        public override OverlayPanel GetOverlay()
        {
            return overlayPanel;
        }
    }
}
