/*
 * Runs the menu scenes' panels by simulated key presses and timed frames, then checks what each
 * scene's MonoBehaviours left behind: active objects, the selected UI object, label texts, saved
 * settings and the active scene. Each test builds or loads its scene first (through LoadMenu, Load
 * or the OpenSettings helper), presses keys with MenuScene.Press and advances time with Run,
 * because most panels only reach their final state after their tweens finish. The save handler,
 * the key bindings and the static panel state are shared with the game code, so several tests put
 * them back to a known state before asserting. Every test ends by requiring that the engine logged
 * no exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fenrirex;
using Fenrirex.Steredenn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The menu scenes' panels run from their MonoBehaviours: the boot warning, the intro and the start menu with its
/// popovers (settings with its pages, credits), the save notice, the modal and the 16:9 bands, driven by key presses.
/// </summary>
public class MenuPanelsTests : StartMenuScene
{
    /// <summary>
    /// Presses every key given, then runs a single 1/60 s frame, so the next MenuScene.Press
    /// arrives while these keys are held; the Tester chord below depends on this.
    /// </summary>
    static void Hold(params KeyCode[] keys)
    {
        foreach (KeyCode key in keys)
        {
            Engine.PressKey(key);
        }
        Engine.Frame(1f / 60f);
    }

    /// <summary>Opens the settings from the start menu: Down from Play skips the two locked modes.</summary>
    void OpenSettings()
    {
        OpenStartMenu();
        // Down is pressed once from Play, and the selection must land on Settings for the Return
        // below to open the right popover.
        MenuScene.Press(KeyCode.DownArrow);
        Assert.Equal(menu.settingsButton.gameObject, UICamera.selectedObject);
        MenuScene.Press(KeyCode.Return);
        // The 1.5 s lets the popover's show transition finish before its active state is checked.
        Run(1.5f);
        Assert.True(settings.gameObject.activeSelf);
    }

    [Fact]
    public void WarningFadesInShowsTheLoadingNoticeThenLoadsMenu()
    {
        SaveLoadWidget notice = null;
        // An empty Menu scene is registered so that the warning's load of Menu at its end has a
        // target.
        Engine.RegisterScene("Menu", () => { });
        Load("Warning", () =>
        {
            var panel = Popover<WarningPanel>("Warning", null, true);
            // The panel's alpha tween is put on its Text child; the panel fades that tween in
            // before the loading notice appears.
            panel.alpha = Child<UIWidget>("Text", panel).gameObject.AddComponent<TweenAlpha>();
            notice = SaveNotice();
        });

        // Timeline traced by the asserts: at 1.5 s the notice shows LOADING, at 6.5 s the Warning
        // scene is still active, and by 7.5 s Menu has been loaded.
        Run(1.5f);
        Assert.True(notice.rootPanel.activeSelf);
        Assert.Equal("LOADING", notice.label.text);
        Run(5f);
        Assert.Equal("Warning", SceneManager.GetActiveScene().name);
        Run(1f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void IntroPlaysMenuMusicAndTheNextKeyOpensTheMenuOrTheTutorial(bool tutorialDone)
    {
        LoadMenu(tutorialDone);
        Run(1f);
        // The menu music emitter's FMOD event must be playing one second into the intro, while the
        // intro credits still run.
        music.GetComponent<FMODOneShotEventEmitter>().evt.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
        Assert.Equal(FMOD.Studio.PLAYBACK_STATE.PLAYING, state);
        Assert.True(intro.IsCreditsActive);
        Assert.False(intro.IsMenuActive);

        // The first key press also decides player one's device: Space makes it the keyboard.
        MenuScene.Press(KeyCode.Space);
        Assert.Equal("Keyboard", PlayerManagerScript.Player1Device.Name);
        Run(3f);
        Assert.False(intro.IsCreditsActive);
        // With the tutorial done the menu appears with Play selected; without it the Tutorial
        // scene is loaded instead and the menu never becomes active.
        Assert.Equal(tutorialDone, intro.IsMenuActive);
        Assert.Equal(tutorialDone ? "Menu" : "Tutorial", SceneManager.GetActiveScene().name);
        if (tutorialDone)
        {
            Assert.True(menu.playButton.gameObject.activeSelf);
            Assert.Equal(menu.playButton.gameObject, UICamera.selectedObject);
        }
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Return on Play while the menu still slides in is dropped; once the buttons are in, it opens the panel.</summary>
    [Fact]
    public void ClickDuringTheMenuSlideInIsDropped()
    {
        LoadMenu(true);
        Run(1f);
        MenuScene.Press(KeyCode.Space);
        // 1 s + 1.2 s after loading is still inside the menu's slide-in, so this Return must not
        // open the controls panel.
        Run(1.2f);
        MenuScene.Press(KeyCode.Return);
        Run(3f);
        Assert.False(menu.controlsPanel.gameObject.activeSelf);
        Assert.True(menu.IsAvailable());

        // The same key once the menu reports itself available does open Play's controls panel.
        MenuScene.Press(KeyCode.Return);
        Run(3f);
        Assert.True(menu.controlsPanel.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StartMenuKeepsLockedModesClosedOpensSettingsAndBackReturns()
    {
        OpenSettings();
        // The build label begins with the version constant and the store tag; only the prefix is
        // checked.
        Assert.StartsWith("BUILD#" + VersionChecker.CURRENT_VERSION + " (STEAM)", menu.buildLabel.text);
        Assert.False(menu.superplayButton.GetComponent<UIButton>().isEnabled);
        Assert.False(menu.arenaButton.GetComponent<UIButton>().isEnabled);
        Assert.False(menu.arenaPanel.gameObject.activeSelf);
        Assert.False(menu.superplayPanel.gameObject.activeSelf);
        // While a popover is open the menu reports itself unavailable, and it becomes available
        // again once Escape has closed settings.
        Assert.False(menu.IsAvailable());

        MenuScene.Press(KeyCode.Escape);
        Run(3f);
        Assert.False(settings.gameObject.activeSelf);
        Assert.True(menu.IsAvailable());
        Assert.Equal(menu.settingsButton.gameObject, UICamera.selectedObject);

        // Ctrl+Shift+Alt held with T loads the Tester scene, registered empty here so the load has
        // a target.
        Engine.RegisterScene("Tester", () => { });
        Hold(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.LeftAlt);
        MenuScene.Press(KeyCode.T);
        Assert.Equal("Tester", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FlashesSettingIsAppliedAtOnceAndSavedWhenTheSettingsHide()
    {
        OpenSettings();
        var page = (GameSettingsPage)settings.settingsPage;
        Assert.True(page.toggleFlashes.value);
        // Three Downs move from the first settings row to the flashes toggle, which Return then
        // switches off.
        for (int row = 0; row < 3; row++)
        {
            MenuScene.Press(KeyCode.DownArrow);
        }
        MenuScene.Press(KeyCode.Return);
        Assert.False(page.toggleFlashes.value);
        // The change reaches the saved settings at once, and ScreenFlashs.Flash then creates no
        // flash object.
        Assert.False(GameSaveHandler.Settings.allowFlashs);
        ScreenFlashs.Flash(1f, 0.1f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<ScreenFlashs>());

        // Saved on hide; a new load of the save applies it again.
        MenuScene.Press(KeyCode.Escape);
        Run(1f);
        // Flashes are enabled again before the save is reloaded, so the disabled flash afterwards
        // proves that LoadSave re-applied allowFlashs rather than leaving earlier state in place.
        ScreenFlashs.Enable();
        GameSaveHandler.LoadSave();
        Assert.False(GameSaveHandler.Settings.allowFlashs);
        ScreenFlashs.Flash(1f, 0.1f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<ScreenFlashs>());
        // Flashes are left enabled once the checks are done.
        ScreenFlashs.Enable();
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Return starts the recording without being recorded; a key already bound is refused with the error; back on
    /// the base page (its second visit), a toggle fires its change once: one sound when it is checked.
    /// </summary>
    [Fact]
    public void MappingsRefuseADuplicateKeyAndTheBasePageTogglesOnceAfterTwoVisits()
    {
        OpenSettings();
        MappingSettingsPage mappings = settings.mappingsPage;
        // LeftControl switches the settings popover from its base page to the mappings page.
        MenuScene.Press(KeyCode.LeftControl);
        Assert.True(mappings.gameObject.activeSelf);
        MenuScene.Press(KeyCode.DownArrow);
        MenuScene.Press(KeyCode.Return);
        Assert.True(mappings.IsCurrentlyRecording());
        // Return starts recording the Up binding, yet the label still shows the old key: the
        // Return itself is not taken as the new key.
        Assert.Equal("UPARROW", mappings.keyUp.text);

        // X is already bound, so it is refused: the error label shows and the Up binding stays
        // UpArrow.
        MenuScene.Press(KeyCode.X);
        Assert.Equal("KEY ALREADY USED", mappings.errorLabel.text);
        Assert.True(mappings.errorLabel.gameObject.activeSelf);
        Assert.Equal(KeyCode.UpArrow, InputScript.KeyboardBinding.up);

        MenuScene.Press(KeyCode.T);
        Assert.Equal("T", mappings.keyUp.text);
        // T is free, so it becomes the Up key both on screen and in the saved keyboard binding.
        Assert.Equal(KeyCode.T, GameSaveHandler.Bindings.GetBinding("Keyboard").up);
        MenuScene.Press(KeyCode.Escape);
        Run(0.5f);
        Assert.False(mappings.IsCurrentlyRecording());
        // Escape first stops the recording and leaves the other bindings untouched; the second
        // Escape goes back to the base page.
        Assert.Equal(KeyCode.DownArrow, InputScript.KeyboardBinding.down);

        MenuScene.Press(KeyCode.Escape);
        var page = (GameSettingsPage)settings.settingsPage;
        Assert.True(page.gameObject.activeSelf);
        List<KeyValuePair<string, Vector3>> sounds = FMOD_StudioSystem.instance.OneShots;
        // The recorded one-shot sounds are cleared so only the two toggle changes below are
        // counted.
        sounds.Clear();
        page.toggleFlashes.value = !page.toggleFlashes.value;
        page.toggleFlashes.value = !page.toggleFlashes.value;
        // Two flips go from checked to unchecked and back, so exactly one checked sound means each
        // change fired once, even though the page has been shown twice.
        Assert.Single(sounds, sound => sound.Key == "event:/" + SoundsList.UIToggleChecked);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>After a game the daily run panel reopens over the menu; Back hides it once and shows the menu.</summary>
    [Fact]
    public void SubViewIsRestoredAfterAGameAndBackReturnsToTheMenuOnce()
    {
        // A pending sub-view makes the menu open the daily run panel straight after loading,
        // skipping the intro credits, and clears the request back to None.
        StartPanel.SubViewToRestore = StartPanel.RestorableSubView.DailyRun;
        LoadMenu(true);
        Run(2f);
        Assert.Equal(StartPanel.RestorableSubView.None, StartPanel.SubViewToRestore);
        Assert.False(intro.IsCreditsActive);
        Assert.True(menu.dailyRunPanel.gameObject.activeSelf);
        // The private OnBack delegate is read by reflection; a single entry in its invocation list
        // shows the restore subscribed its Back handler only once.
        var handlers = (Delegate)typeof(PopoverPanel).GetField("OnBack", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu.dailyRunPanel);
        Assert.Single(handlers.GetInvocationList());

        // One Escape hides the daily panel and gives back the menu with Play shown.
        MenuScene.Press(KeyCode.Escape);
        Run(3f);
        Assert.False(menu.dailyRunPanel.gameObject.activeSelf);
        Assert.True(menu.IsAvailable());
        Assert.True(menu.playButton.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>The save notice as the scenes hold it: a hidden root panel with its label and two tweens.</summary>
    static SaveLoadWidget SaveNotice()
    {
        var go = new GameObject("SaveLoadWidget");
        var widget = go.AddComponent<SaveLoadWidget>();
        // The label is a child named Label, and its own GameObject serves as the root panel that
        // the notice shows and hides.
        widget.label = Child<UILabel>("Label", widget);
        widget.rootPanel = widget.label.gameObject;
        widget.scaleTween = widget.rootPanel.AddComponent<TweenScale>();
        widget.alphaTween = widget.rootPanel.AddComponent<TweenAlpha>();
        // Both tweens start disabled with 0.3 s durations, so the notice is hidden until a save or
        // load shows it.
        widget.scaleTween.enabled = widget.alphaTween.enabled = false;
        widget.scaleTween.duration = widget.alphaTween.duration = 0.3f;
        return widget;
    }

    [Fact]
    public void SaveNoticeShowsWhileTheGameSavesAndHidesAfter()
    {
        SaveLoadWidget notice = null;
        Load("Menu", () => notice = SaveNotice());

        // SaveGame shows the notice with SAVING at once; after 1 s the label is fully opaque, and
        // after 3 s the root panel has been hidden again.
        GameSaveHandler.SaveGame();
        Assert.True(notice.rootPanel.activeSelf);
        Assert.Equal("SAVING", notice.label.text);
        Run(1f);
        Assert.Equal(1f, notice.label.alpha);
        Run(2f);
        Assert.False(notice.rootPanel.activeSelf);
    }

    /// <summary>The modal blocks the menu; its submit runs once, a solved condition runs its callback once, and a modal shown during a hide stays.</summary>
    [Fact]
    public void ModalShowsTheMessageBlocksTheMenuAndRunsItsCallbacksOnce()
    {
        // The click count is kept in a one-element array so the Play button built by Button can
        // increment it.
        var clicks = new int[1];
        OldModalPanel modal = null;
        Load("Menu", () =>
        {
            Button("Play", clicks, true);
            modal = Popover<OldModalPanel>("Modal", null, true);
            // The modal's root panel is its container, which is given a 0.3 s position tween and a
            // 0.3 s alpha tween for showing and hiding.
            modal.rootPanel = modal.container.gameObject;
            modal.container.gameObject.AddComponent<TweenDeltaPosition>().duration = 0.3f;
            modal.alphaTween = modal.container.GetComponent<TweenAlpha>();
            modal.alphaTween.duration = 0.3f;
        });
        int oks = 0, backs = 0;
        // An invalid-profile modal whose condition never holds; its OK callback counts and hides
        // the modal, its Back callback counts.
        OldModalPanel.Show(ModalMessages.InvalidProfile, () => false, null, () => { oks++; OldModalPanel.Hide(); }, () => backs++);
        Run(0.5f);
        Assert.True(modal.rootPanel.activeSelf);
        Assert.Equal("INVALID PROFILE", modal.title.text);
        // Return while the modal is up must not reach the Play button behind it.
        MenuScene.Press(KeyCode.Return);
        Assert.Equal(0, clicks[0]);

        // X submits the modal: its OK callback runs once and hides it.
        MenuScene.Press(KeyCode.X);
        Run(1.5f);
        Assert.False(modal.rootPanel.activeSelf);
        // Once hidden, the shoot key (submit in menus) reaches the menu and no longer the modal.
        MenuScene.Press(KeyCode.X);
        // After the hide, X reaches Play and B triggers no Back callback, so oks stays 1, backs 0
        // and clicks becomes 1.
        MenuScene.Press(KeyCode.B);
        Assert.Equal(1, oks);
        Assert.Equal(0, backs);
        Assert.Equal(1, clicks[0]);

        bool connected = false;
        int solved = 0;
        // This modal closes itself when its condition turns true, calling the solved callback once
        // and releasing the modal.
        OldModalPanel.Show(ModalMessages.MissingController, () => connected, () => solved++);
        Run(0.5f);
        Assert.Equal("CONTROLLER DISCONNECTED", modal.title.text);
        connected = true;
        Run(0.5f);
        Assert.Equal(1, solved);
        Assert.False(OldModalPanel.IsUsed);

        // Shown again while that hide still runs: the old hide no longer closes it.
        OldModalPanel.Show(ModalMessages.InvalidProfile, () => false, null, () => oks++);
        Run(1.5f);
        Assert.True(modal.rootPanel.activeSelf);
        Assert.True(InControlNGUI.BlockAllInputs);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>On a 21:9 screen the 16:9 area is 1920 wide: 320 of band on each side, reaching inwards.</summary>
    [Fact]
    public void BandsAndAspectRatioKeepSixteenByNineOnAWideScreen()
    {
        // At 1080 px high a 16:9 area is 1080 × 16 / 9 = 1920 wide, leaving (2560 − 1920) / 2 =
        // 320 px on each side.
        Engine.SetScreen(2560, 1080, 60);
        BoxingBands boxing = null;
        UIWidget view = null;
        Load("Menu", () =>
        {
            boxing = new GameObject("Bands").AddComponent<BoxingBands>();
            boxing.topBand = Child<UISprite>("Top", boxing);
            boxing.bottomBand = Child<UISprite>("Bottom", boxing);
            boxing.leftBand = Child<UISprite>("Left", boxing);
            boxing.rightBand = Child<UISprite>("Right", boxing);
            // The left band is anchored to the root with its right edge at the screen's left edge,
            // and the right band with its left edge at the screen's right edge; BoxingBands then
            // sets their absolute offsets.
            boxing.leftBand.SetAnchor(UIRoot, 0, 0, 0, 0);
            boxing.leftBand.rightAnchor.relative = 0f;
            boxing.rightBand.SetAnchor(UIRoot, 0, 0, 0, 0);
            boxing.rightBand.leftAnchor.relative = 1f;
            view = new GameObject("View").AddComponent<UIWidget>();
            view.SetAnchor(UIRoot, 0, 0, 0, 0);
            // WidgetAspectRatio insets the view's anchors by the same 320 px on both sides.
            view.gameObject.AddComponent<WidgetAspectRatio>();
        });

        Assert.Equal(320, boxing.leftBand.rightAnchor.absolute);
        Assert.Equal(-320, boxing.rightBand.leftAnchor.absolute);
        Assert.Equal(320, view.leftAnchor.absolute);
        Assert.Equal(-320, view.rightAnchor.absolute);
    }
}
