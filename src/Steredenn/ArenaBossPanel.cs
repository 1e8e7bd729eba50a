/*
 * Arena boss picker: a fixed roster of thirteen bosses is merged with the save's boss unlocks, and
 * left and right inputs step one index through it, redrawing the labels, sprite and arrow buttons.
 * The same index picks the sprite in bossSprites and the arena from ChallengeBanks.GetArenas(), so
 * those lists must keep the roster's order. Confirming opens the weapons subview, dims this panel
 * and ignores its UI events. From there the subview either returns, which restores this panel, or
 * starts a challenge, which hides both panels and launches the arena with the chosen weapons.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Fenrirex.Steredenn
{
  using D = System.Diagnostics.Debug;

  public class ArenaBossPanel : SlidingPopoverPanel
  {
    /// <summary>
    /// Per-boss display state; IsMet and IsUnlocked stay false unless the save holds an entry with
    /// the same ship and mark.
    /// </summary>
    private class Boss
    {
      public bool IsMet { get; set; }
      public bool IsUnlocked { get; set; }

      public ShipEnum Type { get; set; }
      public int Mark { get; set; }
      
      public string Catchphrase { get; set; }
    }

    [Header("Subview")]
    public ArenaWeaponsPanel weaponsPanel;

    [Header("Root")]
    public UIWidget root;

    // Buttons 
    // -------

    [Header("Buttons")]
    public ButtonPadWidget previousButton;
    public ButtonPadWidget nextButton;

    // Labels
    // ------

    [Header("Boss Labels")]
    public UILabel bossStatsLabel;
    public UILabel bossTypeLabel;
    public UILabel bossMarkLabel;
    public UILabel bossStatusLabel;
    public UILabel bossAlertLabel;
    public UILabel bossCatchphraseLabel;
    public UILabel indexLabel;

    // Bosses
    // ------
    
    [Header("Boss Sprite")]
    public List<UI2DSprite> bossSprites;

    private static readonly string COLOR_YES = "F2A400";
    private static readonly string COLOR_NO = "DB3D3D";

    private int currentBoss;
    private List<Boss> bosses;
    private float blinkDirection;
    private float blinkValue;

    /// <summary>
    /// Roster order is the boss index: entry 0 is Bomber mark 1 and entry 12 is the Mothership, and
    /// that index also selects the sprite and the arena.
    /// </summary>
    public ArenaBossPanel()
    {
      var bosses = new List<Boss>();
      bosses.Add(new Boss { Type = ShipEnum.Bomber,     Mark = 1 });
      bosses.Add(new Boss { Type = ShipEnum.Bomber,     Mark = 2 });
      bosses.Add(new Boss { Type = ShipEnum.Bomber,     Mark = 3 });
      bosses.Add(new Boss { Type = ShipEnum.Bomber,     Mark = 4 });
      bosses.Add(new Boss { Type = ShipEnum.Frigate,    Mark = 1 });
      bosses.Add(new Boss { Type = ShipEnum.Frigate,    Mark = 2 });
      bosses.Add(new Boss { Type = ShipEnum.Frigate,    Mark = 3 });
      bosses.Add(new Boss { Type = ShipEnum.Destroyer,  Mark = 1 });
      bosses.Add(new Boss { Type = ShipEnum.Destroyer,  Mark = 2 });
      bosses.Add(new Boss { Type = ShipEnum.Cruiser,    Mark = 1 });
      bosses.Add(new Boss { Type = ShipEnum.Carrier,    Mark = 1 });
      bosses.Add(new Boss { Type = ShipEnum.Battleship, Mark = 1 });
      bosses.Add(new Boss { Type = ShipEnum.Mothership, Mark = 1 });
      this.bosses = bosses;

      // Blink starts at full opacity moving up, so the first Update with the alert visible flips
      // the direction at 1 and begins fading down.
      blinkDirection = 1;
      blinkValue = 1;
    }

    public override void Awake()
    {
      base.Awake();

      RegisterButton(previousButton);
      RegisterButton(nextButton);

      if (weaponsPanel != null)
      {
        weaponsPanel.OnBack += OnReturn;
        weaponsPanel.OnStartChallenge += OnStartChallenge;
      }

      // Runs after the buttons and subview events are wired, and draws the first boss.
      InitBosses();
    }

    public override void Show(System.Action onComplete)
    {
      // Buttons and the index label are refreshed only once the forward animation has finished,
      // before onComplete runs.
      StartCoroutine(AnimateForward(() =>
      {
        UpdateControls();

        if (onComplete != null)
        {
          onComplete();
        }
      }));
    }

    public override void Hide(System.Action onComplete)
    {
      if (weaponsPanel.gameObject.activeInHierarchy) 
      {
        weaponsPanel.Hide();  // Hide subview
      }
      StartCoroutine(AnimateReverse(onComplete));
    }

    public override void Update()
    {
      base.Update();

      // Blink mode
      if (bossAlertLabel.gameObject.activeInHierarchy)
      {
        // Change direction
        if (blinkValue >= 1f || blinkValue <= 0.2f)
        {
          // The alpha bounces between 0.2 and 1 in steps of 0.01 per frame: from 1 it goes to
          // 0.99, 0.98 and on until it reaches 0.2 or below, then climbs back, about 80 frames
          // each way.
          blinkDirection = -blinkDirection;
        }

        // Blink text
        blinkValue += 0.01f * blinkDirection;
        bossAlertLabel.alpha = blinkValue;
      }
    }

    private void InitBosses()
    {
      currentBoss = 0;

      // Boss catchphrases
      foreach (var boss in bosses)
      {
        // Catchphrases are fetched for every boss up front; GetCatchphrase masks them later for
        // bosses not yet met.
        boss.Catchphrase = BossScript.GetCatchPhrase(boss.Type);
      }

      // Boss unlocks
      foreach (var res in GameSaveHandler.Save.unlocks.bosses)
      {
        // Save entries whose ship and mark are not in the roster are skipped.
        var boss = GetBoss(res.ship, res.mark);
        if (boss == null) continue;

        boss.IsMet = true;
        boss.IsUnlocked = res.IsUnlocked;
      }

      // Init first
      UpdateBoss(GetBoss());
    }

    private Boss GetBoss()
    {
      return GetBoss(currentBoss);
    }

    /// <summary>
    /// No bounds check here: callers keep the index within 0 to bosses.Count - 1.
    /// </summary>
    private Boss GetBoss(int index)
    {
      return bosses[index];
    }

    /// <summary>
    /// Linear search by ship type and mark; returns null when the pair is not in the roster.
    /// </summary>
    private Boss GetBoss(ShipEnum type, int mark)
    {
      foreach (var boss in bosses)
      {
        if (boss.Type == type && boss.Mark == mark)
        {
          return boss;
        }
      }
      return null;
    }

    private void ChangeCurrentBoss(UIHorizontalDirection dir)
    {
      // Moves one step and clamps to the roster, triggering an arrow button only when the index
      // really moved. At index 0, Left gives -1, which is clamped back to 0 and fires nothing. At
      // index 12, Right gives 13, which is clamped to 12 and also fires nothing.
      currentBoss += (dir == UIHorizontalDirection.Left) ? -1 : 1;

      if (currentBoss < 0)
      {
        currentBoss = 0;
      }
      else if (dir == UIHorizontalDirection.Left)
      {
        previousButton.Trigger();
      }
      
      if (currentBoss >= bosses.Count)
      {
        currentBoss = bosses.Count - 1;
      }
      else if (dir == UIHorizontalDirection.Right)
      {
        nextButton.Trigger();
      }

      UpdateBoss(GetBoss(currentBoss));
      UpdateControls();
    }

    private void UpdateControls()
    {
      // Buttons
      if (currentBoss <= 0)
      {
        previousButton.Hide();
      }
      else
      {
        previousButton.Show();
      }

      // Arrows are hidden at the roster ends. Below, the label is one-based, so index 2 with 13
      // bosses reads [3/13], and the continue button follows the current boss's IsUnlocked flag.
      if (currentBoss >= bosses.Count - 1)
      {
        nextButton.Hide();
      }
      else
      {
        nextButton.Show();
      }

      // Index
      indexLabel.text = "[" + (currentBoss + 1) + "/" + bosses.Count + "]";

      // Choose button
      PlayButton(continueButton, GetBoss().IsUnlocked);
    }

    private void UpdateBoss(Boss boss)
    {
      // Null is ignored. The flags decide what shows: the stats line only for unlocked bosses, the
      // blinking not-available alert only for locked ones.
      if (boss == null) return;

      bossStatsLabel.gameObject.SetActive(boss.IsUnlocked);
      bossStatsLabel.text = GetStats();
      
      bossTypeLabel.text = GetType(boss);
      bossMarkLabel.text = GetMark(boss);

      bossAlertLabel.gameObject.SetActive(!boss.IsUnlocked);
      bossAlertLabel.text = GetAlert(boss);
      bossStatusLabel.text = GetStatus(boss);

      bossCatchphraseLabel.text = GetCatchphrase(boss);

      SelectBossSprite(boss);
    }

    private string GetStats()
    {
      // Get results
      var challenge = ChallengeBanks.GetArenas()[currentBoss];
      // Reads the saved arena result for the current index and builds one line: the title, the
      // one-weapon and two-weapon completion marks, then the time only when it is above zero.
      var result = GameSaveHandler.Save.GetArenaResult(challenge);

      // Text
      var sb = new StringBuilder();
      sb.Append(I18n.GetString("Arena_Boss_StatTitle").ToUpper());
      sb.Append(": ");

      sb.Append(I18n.GetString("Arena_Boss_StatOne").ToUpper());
      sb.Append(" ");
      sb.Append(GetYesOrNo(result.completedOneWeapon));

      sb.Append(" - ");

      sb.Append(I18n.GetString("Arena_Boss_StatTwo").ToUpper());
      sb.Append(" ");
      sb.Append(GetYesOrNo(result.completedTwoWeapons));

      if (result.time > 0)
      {
        sb.Append(" - ");
        sb.Append(UITextTransformer.TimeToText(result.time));
      }

      return sb.ToString();
    }

    private string GetYesOrNo(bool test)
    {
      // Each mark is uppercased, colored with the yes or no color, then wrapped in brackets.
      var yesOrNo = test ? I18n.GetString("Arena_Boss_StatYes") : I18n.GetString("Arena_Boss_StatNo");
      yesOrNo = yesOrNo.ToUpper();
      yesOrNo = UITextTransformer.WrapInColor(yesOrNo, test ? COLOR_YES : COLOR_NO);
      yesOrNo = UITextTransformer.WrapInBrackets(yesOrNo, false);
      return yesOrNo;
    }

    private string GetType(Boss boss)
    {
      var type = boss.Type.ToString().ToUpper();
      // Unmet bosses show their type passed through UITextTransformer.ToUnknown.
      return (boss.IsMet) ? type : UITextTransformer.ToUnknown(type);
    }

    private string GetMark(Boss boss)
    {
      // Unmet bosses read MK-? instead of the converted mark.
      var mark = (boss.IsMet) ? BossScript.ConvertMark(boss.Mark) : "?";
      return "MK-" + mark;
    }

    private string GetAlert(Boss boss)
    {
      if (boss.IsUnlocked)
      {
        return string.Empty;
      } 
      else
      {
        return I18n.GetString("Arena_Boss_NotAvailable").ToUpper();
      }
    }

    private string GetStatus(Boss boss)
    {
      var status = (boss.IsUnlocked) ? I18n.GetString("Arena_Boss_Unlocked") : I18n.GetString("Arena_Boss_Locked");
      // Met bosses show the unlocked or locked text, unmet ones the non-identified text, always
      // uppercased and inside parentheses.
      status = "(" + ((boss.IsMet) ? status : I18n.GetString("Arena_Boss_NonIdentified")).ToUpper() + ")";
      return status;
    }

    private string GetCatchphrase(Boss boss)
    {
      var phrase = boss.Catchphrase.ToUpper();
      // The catchphrase is uppercased and quoted; for unmet bosses it goes through ToUnknown.
      return "\"" + ((boss.IsMet) ? phrase : UITextTransformer.ToUnknown(phrase)) + "\"";
    }

    private void SelectBossSprite(Boss boss)
    {
      // Only the sprite at the current index stays active. Met and unlocked shows white at full
      // alpha, met but locked white at 0.4, and not met a black silhouette at 0.4.
      foreach (var sprite in bossSprites)
      {
        sprite.gameObject.SetActive(false);
      }
      var currentSprite = bossSprites[currentBoss];
      currentSprite.gameObject.SetActive(true);

      if (boss.IsMet)
      {
        currentSprite.color = Color.white;
        currentSprite.alpha = boss.IsUnlocked ? 1f : .4f;
      }
      else
      {
        currentSprite.color = Color.black;
        currentSprite.alpha = .4f;
      }
    }

    /// <summary>
    /// True only when the save has at least one unlocked boss and at least one unlocked weapon;
    /// with no unlocked boss it returns false without looking at weapons.
    /// </summary>
    public static bool IsPlayable()
    {
      // Unlocked bosses
      var playable = false;
      foreach (var res in GameSaveHandler.Save.unlocks.bosses)
      {
        if (res.IsUnlocked)
        {
          playable = true;
          break;
        }
      }

      // Unlocked weapons
      if (playable)
      {
        if (GameSaveHandler.Save.unlocks.weapons.Count > 0)
        {
          playable = true;
        }
        else
        {
          playable = false;
        }
      }

      return playable;
    }
    
    protected override void OnLeft()
    {
      ChangeCurrentBoss(UIHorizontalDirection.Left);
    }

    protected override void OnRight()
    {
      ChangeCurrentBoss(UIHorizontalDirection.Right);
    }

    /// <summary>
    /// Hands focus to the subview: this panel's root is dimmed to 0.2 alpha, its buttons are hidden
    /// and its UI events are ignored until OnReturn clears the flag. The subview is also given the
    /// current boss index.
    /// </summary>
    protected override void OnNext()
    {
      // Stop all other animations
      weaponsPanel.StopAllCoroutines();

      // Stop event triggering
      MustIgnoreUIEvents = true;

      // Natural flow
      TransitionAlpha(root, 0.2f);
      UICamera.selectedObject = weaponsPanel.gameObject;
      DisplayButtons(false);
      weaponsPanel.gameObject.SetActive(true);
      weaponsPanel.Show();
      weaponsPanel.Boss = currentBoss;
    }

    // WEAPONS

    private void OnStartChallenge(PopoverPanel panel, int boss, WeaponEnum w1, WeaponEnum w2)
    {
      // Restore
      TransitionAlpha(root, 1f); 

      // Challenge
      panel.Hide();
      // The challenge starts only after this panel's hide animation completes.
      Hide(() =>
      {
        StartChallenge(boss, w1, w2);
      });
    }

    /// <summary>
    /// The chosen weapons are written into the arena challenge at the boss index and the music
    /// stops. After 0.4 s the screen fades to black over 1 s, and then LaunchChallenge runs.
    /// </summary>
    private void StartChallenge(int boss, WeaponEnum w1, WeaponEnum w2)
    {
      // Params
      var challenge = ChallengeBanks.GetArenas()[boss];
      challenge.startWeapon1 = w1;
      challenge.startWeapon2 = w2;

      // Launch challenge
      MusicPlayer.Stop();
      StartCoroutine(Timer.Start(0.4f, () =>
      {
        ScreenFader.Fade(FadeMode.FadeOut, 1f, Color.black, false, () => Challenge.LaunchChallenge(challenge));
      }));
    }

    private void OnReturn(PopoverPanel panel)
    {
      // Restore
      MustIgnoreUIEvents = false;
      TransitionAlpha(root, 1f);
      UICamera.selectedObject = gameObject;
      // Buttons and controls come back after a 0.1 s timer, while the UI event flag, alpha and
      // focus are restored at once.
      StartCoroutine(Timer.Start(0.1f, () =>
      {
        DisplayButtons(true);
        UpdateControls();
      }));

      // Close sub
      panel.Hide(() => { panel.gameObject.SetActive(false); });
    }

    private void TransitionAlpha(UIWidget widget, float to)
    {
      // Eases from the widget's current alpha over 0.35 s; onComplete sets the target exactly, so
      // the end value does not depend on the last step.
      var from = widget.alpha;

      StartCoroutine(Interpolators.CurveRealtime(
        Interpolators.EaseOutCurve,
        from: from, to: to, duration: 0.35f,
        handler: step => widget.alpha = step,
        onComplete: () => widget.alpha = to
      ));
    }
  }
}
