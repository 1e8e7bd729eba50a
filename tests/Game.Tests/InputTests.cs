/*
 * Drives the Menu and Game scenes with key and pad presses and checks how input reaches the game,
 * using the MenuScene base to load scenes, build buttons, prompts and panels, and press keys. The
 * first key press makes the keyboard player 1 and moves the menu selection. A rebound shoot key is
 * applied both to the live device and to the save, so the Game scene's prompt shows it. Tests also
 * cover navigation that skips disabled buttons, input that is dropped while a save runs, and a
 * pending player 1 assignment that waits for the key it accepts.
 */
using System;
using Fenrirex.Steredenn;
using InControl;
using UnityEngine;
using Xunit;

/// <summary>
/// Input from its starts: InputManagerScript's keyboard device, PlayerManagerScript's player 1, InControlNGUI's menu
/// navigation, DynamicButton prompts and ControlsPanel's pad sprites, driven by key presses.
/// </summary>
public class InputTests : MenuScene
{
    [Fact]
    public void KeyPressMakesTheKeyboardPlayer1AndNavigatesTheMenu()
    {
        // The one-element array is handed to the Settings button and read back at clicks[0]; Play
        // gets null and true, and the first assert expects Play to start selected.
        var clicks = new int[1];
        NavigationWidget play = null, settings = null;
        Load("Menu", () =>
        {
            play = Button("Play", null, true);
            settings = Button("Settings", clicks);
            // Only the down link from Play and the up link back are set, so the arrows can move
            // only between these two.
            play.bottomButton = settings;
            settings.topButton = play;
        });
        Assert.Equal(play.gameObject, UICamera.selectedObject);

        // This first key press is also what puts the keyboard in as player 1's device, checked
        // next.
        Press(KeyCode.DownArrow);

        Assert.Equal("Keyboard", PlayerManagerScript.Player1Device.Name);
        Assert.Equal(settings.gameObject, UICamera.selectedObject);
        // Moving the selection moves the hover state too: the new selection hovers and the old one
        // goes back to Normal.
        Assert.Equal(UIButtonColor.State.Hover, settings.GetComponent<UIButton>().state);
        Assert.Equal(UIButtonColor.State.Normal, play.GetComponent<UIButton>().state);

        Press(KeyCode.Return);
        Assert.Equal(1, clicks[0]);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RebindChangesTheShootKeyAndTheNextSceneShowsIt()
    {
        Load("Menu");
        // The new key is applied twice: to the live keyboard through UpdateKeyboardBinding, and to
        // the save through SetBinding and SaveGame, so the Game scene loaded later still sees T.
        BindingForDevice binding = InputBindings.DefaultProfile("Keyboard");
        binding.shoot = KeyCode.T;
        InputScript.UpdateKeyboardBinding(binding);
        GameSaveHandler.Bindings.SetBinding(binding);
        GameSaveHandler.SaveGame();

        // Each press is followed by one 1/60 s frame so the device picks up the key, and each key
        // is released before the next is pressed, so only one is down per frame.
        Engine.PressKey(KeyCode.T);
        Engine.Frame(1f / 60f);
        InputDevice keyboard = PlayerManagerScript.Player1Device;
        Assert.True(keyboard.Action1.WasPressed);
        Engine.ReleaseKey(KeyCode.T);
        Engine.PressKey(KeyCode.X);
        Engine.Frame(1f / 60f);
        // After the rebind, X no longer reaches Action1.
        Assert.False(keyboard.Action1.IsPressed);
        Engine.ReleaseKey(KeyCode.X);

        PlayerScript player = null;
        DynamicButton shoot = null;
        Load("Game", () =>
        {
            player = new GameObject("Player").AddComponent<PlayerScript>();
            shoot = Prompt(DynamicButton.ActionButton.Action1, true);
        });
        UISprite key = shoot.GetComponent<UISprite>();
        // The player built in the Game scene takes the same device object player 1 had in the
        // menu, and the Action1 prompt reads the saved key T on its keyboard sprite.
        Assert.Same(keyboard, player.InputDevice);
        Assert.Equal("Key_Green", key.spriteName);
        Assert.Equal("T", key.GetComponentInChildren<UILabel>().text);

        // A press on a pad makes it player 1's device; the prompt follows.
        InputDevice pad = AttachPad("Sony PlayStation 4");
        Press(PadA);
        Assert.Same(pad, player.InputDevice);
        Assert.Equal("Dual_Cross", key.spriteName);
    }

    [Fact]
    public void ControlsPanelShowsTheSwappedPadSpritesAndGoesBack()
    {
        // Set before Load so the panel built in the scene starts with the swapped setting; with it
        // on, the swap sprite shows Y and the pick sprite X.
        GameSaveHandler.Settings.gamepadInverseXY = true;
        ControlsPanel panel = null;
        Load("Menu", () => panel = Panel<ControlsPanel>("Controls"));
        int backs = 0;
        panel.OnBack += p => backs++;
        // Selecting the panel gives the Escape press a target; the back handler then counts
        // exactly one call.
        UICamera.selectedObject = panel.gameObject;

        panel.Show();
        Assert.Equal("Pad_Y", panel.swapSprite.spriteName);
        Assert.Equal("Pad_X", panel.pickSprite.spriteName);

        Press(KeyCode.Escape);
        Assert.Equal(1, backs);
    }

    [Fact]
    public void DisabledNeighbourIsSkippedAndBlockedInputReachesNothing()
    {
        var clicks = new int[1];
        NavigationWidget top = null, middle = null, bottom = null;
        Load("Menu", () =>
        {
            top = Button("Top", null, true);
            middle = Button("Middle");
            bottom = Button("Bottom", clicks);
            top.bottomButton = middle;
            middle.bottomButton = bottom;
        });
        // Disabled after the links are set, so the down press skips Middle and lands on Bottom.
        middle.GetComponent<UIButton>().isEnabled = false;
        Press(KeyCode.DownArrow);
        Assert.Equal(bottom.gameObject, UICamera.selectedObject);

        // A frame that runs while the save is written: input is blocked.
        bottom.topButton = top;
        // Up would reach Top through the link just set, so an unchanged selection afterwards shows
        // the press was dropped, not that it had nowhere to go.
        Action pressDuringSave = () =>
        {
            Press(KeyCode.Return);
            Press(KeyCode.UpArrow);
        };
        GameSaveHandler.OnSaveStarted += pressDuringSave;
        GameSaveHandler.SaveGame();
        // OnSaveStarted is reached through the type, so the handler is removed right after the
        // save; otherwise it would fire in every later save.
        GameSaveHandler.OnSaveStarted -= pressDuringSave;
        Assert.Equal(0, clicks[0]);
        Assert.Equal(bottom.gameObject, UICamera.selectedObject);

        // Once the save is done, the same Enter press clicks Bottom once.
        Press(KeyCode.Return);
        Assert.Equal(1, clicks[0]);
    }

    [Fact]
    public void BindingsPanelShowsTheActiveDeviceUntilItsSceneGoes()
    {
        BindingsPanels panel = null;
        Load("Menu", () => panel = Panel<BindingsPanels>("Bindings"));
        // The label is kept by reference so its text can still be read after the Menu scene is
        // replaced.
        UILabel device = panel.deviceLabel;
        Press(KeyCode.DownArrow);
        Assert.Equal("Keyboard", device.text);

        Load("Game");
        AttachPad("Sony PlayStation 4");
        Press(PadA);
        // After the Game scene loads, a pad press leaves the label at its last text.
        Assert.Equal("Keyboard", device.text);
    }

    [Fact]
    public void WaitingForPlayer1TakesOnlyAction1WhenAsked()
    {
        Load("Menu");
        // The down press first makes the keyboard player 1; the assign call then clears
        // Player1Device until a key it accepts arrives.
        Press(KeyCode.DownArrow);
        InputDevice assigned = null;
        PlayerManagerScript.AssignNextInputToPlayer(1, true, true, d => assigned = d);
        Assert.Null(PlayerManagerScript.Player1Device);

        // B assigns nothing and the callback stays unset; X assigns the keyboard, and that same
        // device becomes Player1Device.
        Press(KeyCode.B);
        Assert.Null(assigned);
        Press(KeyCode.X);
        Assert.Equal("Keyboard", assigned.Name);
        Assert.Same(assigned, PlayerManagerScript.Player1Device);
    }
}
