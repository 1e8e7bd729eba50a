/*
 * Builds the Menu scene for the tests that derive from this class. LoadMenu sets the save's
 * tutorial flag, registers an empty Tutorial scene, then, inside MenuScene's Load callback,
 * creates the music player, one shared overlay, the start panel and every popover, and finally the
 * intro. The start panel's eight buttons are chained for up and down navigation. Every panel
 * passes through Popover, which adds disabled tweens to its untweened widget fields, plugs the
 * shared overlay into it and sets whether it starts shown. The protected fields are filled only
 * inside that callback, and Settings must set its field before any Page call.
 */
using System;
using System.Linq;
using System.Reflection;
using Fenrirex.Steredenn;
using UnityEngine;

/// <summary>
/// The Menu scene's start menu, shared by the tests on its panels: the music, the intro's credits, the start menu and
/// its popovers (prefab panels whose widgets carry their tweens, over one overlay), built through MenuScene.Load.
/// </summary>
public abstract class StartMenuScene : MenuScene
{
    /// <summary>
    /// Set only by LoadMenu's scene callback, so these are null until the Menu scene has loaded.
    /// </summary>
    protected IntroUI intro;
    protected StartPanel menu;
    protected SettingsPanel settings;
    protected MusicPlayer music;

    /// <summary>
    /// Steps the engine in fixed 1/60 s frames until the float sum reaches seconds, so Run(1f)
    /// takes about 60 frames. Rounding in the sum can add one frame, and zero or negative seconds
    /// step none.
    /// </summary>
    protected static void Run(float seconds)
    {
        for (float t = 0f; t < seconds; t += 1f / 60f)
        {
            Engine.Frame(1f / 60f);
        }
    }

    /// <summary>
    /// Takes the name first and the parent second, the reverse of PlayerScene.Child, and passes the
    /// parent's GameObject.
    /// </summary>
    protected static T Child<T>(string name, Component parent) where T : Component
    {
        return PlayerScene.Child<T>(parent.gameObject, name);
    }

    /// <summary>A prefab's panel: its widgets carry the tweens the panel plays; popovers share the overlay and start hidden.</summary>
    protected T Popover<T>(string name, OverlayPanel overlay, bool active = false) where T : MonoBehaviour
    {
        // Builds the panel from the named prefab through Panel, then hands it to the overload
        // below.
        return Popover(Panel<T>(name), overlay, active);
    }

    /// <summary>A prefab's panel already built (MenuScene.ScorePanel, DailyPanel) made a popover as above.</summary>
    protected static T Popover<T>(T panel, OverlayPanel overlay, bool active = false) where T : MonoBehaviour
    {
        // GetFields() with no binding flags returns only public instance fields, so private
        // widgets get no tweens and a private overlay field stays unset.
        foreach (FieldInfo field in typeof(T).GetFields())
        {
            // A widget that already carries any UITweener is skipped, so running Popover on the
            // same panel twice adds no second set.
            if (field.GetValue(panel) is UIWidget widget && widget.GetComponent<UITweener>() == null)
            {
                // The three tweens are added disabled and so don't run until the panel enables
                // them.
                widget.gameObject.AddComponent<TweenPosition>().enabled = false;
                widget.gameObject.AddComponent<TweenAlpha>().enabled = false;
                widget.gameObject.AddComponent<TweenScale>().enabled = false;
            }
            else if (field.FieldType == typeof(OverlayPanel))
            {
                // Every popover gets the same overlay instance passed down from LoadMenu.
                field.SetValue(panel, overlay);
            }
        }
        // Panels are hidden unless active is passed; the start panel is the only one built shown.
        panel.gameObject.SetActive(active);
        return panel;
    }

    /// <summary>
    /// Builds a settings page under the settings panel, links it back to that panel, and adds a
    /// SelectorWidget to each child "Row 0" to "Row rows-1" in order. For example, rows 6 gives six
    /// selectors. It reads the settings field, so that field must already be set.
    /// </summary>
    T Page<T>(string name, int rows, bool active) where T : SettingsPage
    {
        T page = Panel<T>(name);
        page.transform.parent = settings.transform;
        page.settingsPanel = settings;
        page.selectors = Enumerable.Range(0, rows).Select(i => Child<UIWidget>("Row " + i, page).gameObject.AddComponent<SelectorWidget>()).ToList();
        page.gameObject.SetActive(active);
        return page;
    }

    SettingsPanel Settings(OverlayPanel overlay)
    {
        // Assigned before any Page call below, because Page reads this field.
        settings = Popover<SettingsPanel>("Settings", overlay);
        settings.sliderControls = Child<UIWidget>("Sliders", settings).gameObject;
        settings.toggleControls = Child<UIWidget>("Toggles", settings).gameObject;
        settings.chooserControls = Child<UIWidget>("Chooser", settings).gameObject;
        // Only the game page starts active; the graphics and mappings pages start hidden, with 2
        // and 10 rows against the game page's 6.
        var game = Page<GameSettingsPage>("Game", 6, true);
        game.sliderSound = Child<UISlider>("Sound", game);
        game.sliderMusic = Child<UISlider>("Music", game);
        game.toggleCinema = Child<UIToggle>("Cinema", game);
        game.toggleFlashes = Child<UIToggle>("Flashes", game);
        game.toggleVibrations = Child<UIToggle>("Vibrations", game);
        game.langContainer = Child<UIWidget>("Language", game).gameObject;
        var graphics = Page<GraphicSettingsPage>("Graphics", 2, false);
        graphics.toggleFullscreen = Child<UIToggle>("Fullscreen", graphics);
        settings.settingsPage = game;
        settings.graphicsPage = graphics;
        settings.mappingsPage = Page<MappingSettingsPage>("Mappings", 10, false);
        return settings;
    }

    /// <summary>A pad button with its key prompt (DynamicButton), as the prefabs hold them.</summary>
    protected static ButtonPadWidget PadButton(string name, Component parent)
    {
        // The button is the named sprite child. Its DynamicButton gets fresh "Icon" and "Key"
        // models made through Engine.Prefab, and the returned ButtonPadWidget sits on the same
        // GameObject.
        var button = Child<UISprite>(name, parent).gameObject;
        var prompt = button.AddComponent<DynamicButton>();
        prompt.spriteModel = Engine.Prefab(new GameObject("Icon")).AddComponent<UISprite>();
        prompt.labelModel = Engine.Prefab(new GameObject("Key")).AddComponent<UILabel>();
        return button.AddComponent<ButtonPadWidget>();
    }

    /// <summary>The arena's weapon picker, hidden, with its weapon slots.</summary>
    protected ArenaWeaponsPanel WeaponsPanel(int slots, OverlayPanel overlay)
    {
        var panel = Popover<ArenaWeaponsPanel>("Weapons", overlay);
        // Adds one ArenaWeaponWidget per "Slot i" child, listed in slot order, each with its
        // labels, background, pad button and selector.
        panel.weaponSlotWidgets = Enumerable.Range(0, slots).Select(i =>
        {
            var slot = Child<UIWidget>("Slot " + i, panel).gameObject.AddComponent<ArenaWeaponWidget>();
            slot.nameLabel = Child<UILabel>("Name", slot);
            slot.categoryLabel = Child<UILabel>("Category", slot);
            slot.selectionLabel = Child<UILabel>("Selection", slot);
            slot.backgroundSprite = Child<UISprite>("Background", slot);
            slot.button = PadButton("Button", slot);
            slot.selector = Child<UIWidget>("Selector", slot).gameObject.AddComponent<SelectorWidget>();
            return slot;
        }).ToList();
        return panel;
    }

    /// <summary>The arena popover with its 13 boss sprites and its weapon picker (two slots) under it.</summary>
    ArenaBossPanel ArenaPanel(OverlayPanel overlay)
    {
        var arena = Popover<ArenaBossPanel>("Arena", overlay);
        // Thirteen UI2DSprite children, "Boss 0" to "Boss 12", are kept in index order.
        arena.bossSprites = Enumerable.Range(0, 13).Select(i => Child<UI2DSprite>("Boss " + i, arena)).ToList();
        arena.weaponsPanel = WeaponsPanel(2, overlay);
        // The picker shares the overlay but is reparented under the arena panel, so deactivating
        // the arena also hides it in the hierarchy.
        arena.weaponsPanel.transform.parent = arena.transform;
        return arena;
    }

    /// <summary>The challenge list with four lines.</summary>
    ChallengePanel ChallengesPanel(OverlayPanel overlay)
    {
        var panel = Popover<ChallengePanel>("Challenges", overlay);
        // Builds four lines, each with a selector, done and to-do sprites, a content label and a
        // tags widget made from the "Tags" prefab under that line.
        panel.challengeLineWidgets = Enumerable.Range(0, 4).Select(i =>
        {
            var line = Child<UIWidget>("Line " + i, panel).gameObject.AddComponent<ChallengeLineWidget>();
            line.selector = Child<UIWidget>("Selector", line).gameObject.AddComponent<SelectorWidget>();
            line.statusOnSprite = Child<UISprite>("Done", line);
            line.statusOffSprite = Child<UISprite>("To do", line);
            line.contentLabel = Child<UILabel>("Content", line);
            line.tags = Panel<ChallengeTagsWidget>("Tags", line.transform);
            return line;
        }).ToList();
        return panel;
    }

    /// <summary>
    /// The Menu scene: the music, the intro's credits and the start menu, its buttons linked top to bottom (play,
    /// superplay, arena, settings, credits, daily, scores, exit) and its popovers, then what rest adds.
    /// </summary>
    protected void LoadMenu(bool tutorialDone, Action rest = null)
    {
        // The flag is written before Load, so it is already in place when the scene's code runs.
        GameSaveHandler.Save.game.tutorialDone = tutorialDone;
        Engine.RegisterScene("Tutorial", () => { });
        // Everything in this lambda runs as the scene's build step, and rest runs at its end.
        Load("Menu", () =>
        {
            music = new GameObject("Music").AddComponent<MusicPlayer>();
            music.menuMusicAsset = new FMODAsset { name = "menu", path = "event:/Music/Menu" };
            OverlayPanel overlay = Overlay(UIRoot.transform);
            menu = Popover<StartPanel>("Start", overlay, true);
            // Holds the previous button's NavigationWidget so each button is linked both ways with
            // the one before it. Play has no top link and exit has no bottom link.
            NavigationWidget above = null;
            foreach (UIWidget button in new[] { menu.playButton, menu.superplayButton, menu.arenaButton, menu.settingsButton,
                menu.creditsButton, menu.challengesButton, menu.scoresButton, menu.exitButton })
            {
                button.gameObject.AddComponent<UIButton>();
                var nav = button.gameObject.AddComponent<NavigationWidget>();
                // The slide-in tween as the prefab holds it, there before the menu hides its buttons.
                TweenDeltaPosition.Create(button, false, null, 0.3f, 0f, 0f, -50f);
                if (above != null)
                {
                    above.bottomButton = nav;
                    nav.topButton = above;
                }
                above = nav;
            }
            // Only play is marked to start selected.
            menu.playButton.GetComponent<NavigationWidget>().startSelected = true;
            // Adds a ButtonUnlockWidget wired to the button's "Label" and "Unlock" children; only
            // the four buttons below get one.
            ButtonUnlockWidget Unlock(UIWidget button)
            {
                var unlock = button.gameObject.AddComponent<ButtonUnlockWidget>();
                unlock.mainLabel = Child<UILabel>("Label", button);
                unlock.unlockLabel = Child<UILabel>("Unlock", button);
                return unlock;
            }
            menu.superplayUnlockButton = Unlock(menu.superplayButton);
            menu.arenaUnlockButton = Unlock(menu.arenaButton);
            menu.dailyUnlockButton = Unlock(menu.challengesButton);
            menu.scoresUnlockButton = Unlock(menu.scoresButton);
            menu.controlsPanel = Popover<ControlsPanel>("Controls", overlay);
            menu.superplayPanel = Popover<SuperplayPanel>("Superplay", overlay);
            menu.arenaPanel = ArenaPanel(overlay);
            menu.coopPanel = Popover<CoopPanel>("Coop", overlay);
            // The daily and score panels are already built by MenuScene under UIRoot, so they go
            // through the static Popover overload.
            menu.dailyRunPanel = Popover(DailyPanel(UIRoot.transform), overlay);
            menu.challengesPanel = ChallengesPanel(overlay);
            menu.scorePanel = Popover(ScorePanel(UIRoot.transform), overlay);
            menu.settingsPanel = Settings(overlay);
            menu.creditsPanel = Popover<CreditsPanel>("Credits", overlay);

            // The intro is built after the menu and its popovers so it can hold both the menu and
            // its credits panel.
            intro = new GameObject("Intro").AddComponent<IntroUI>();
            intro.menu = menu;
            intro.credits = Popover<IntroPanel>("Intro credits", overlay);
            intro.credits.logo.gameObject.AddComponent<TweenAlpha>();
            // Each credit label's text is set to its own GameObject name, so every label has
            // known, non-empty text.
            foreach (UILabel label in intro.credits.GetComponentsInChildren<UILabel>())
            {
                label.text = label.name;
            }
            rest?.Invoke();
        });
    }

    /// <summary>The menu after the credits are skipped with a key.</summary>
    protected void OpenStartMenu()
    {
        // Loads with the tutorial done, waits one second, presses Space, then steps three more
        // seconds before the test goes on.
        LoadMenu(true);
        Run(1f);
        MenuScene.Press(KeyCode.Space);
        Run(3f);
    }
}
