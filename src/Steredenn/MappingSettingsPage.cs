/*
 * Keyboard and gamepad settings page driven by the list row index: row 0 flips the gamepad
 * pick/swap layout, rows 1 to 8 each record one key, and row 9 restores the default keys.
 * Recording is a small state machine. OnAction sets IsRecording, a callback is armed on the next
 * frame, OnGUI feeds it the pressed key, and HandleKeyboardMapping stores the key, saves and moves
 * on to the next row until Pause. While IsRecording or the short IsStoppingRecord window is set,
 * navigation and actions are ignored. Each accepted change is pushed to the InputManagerScript and
 * written to the save.
 */
using UnityEngine;
using System;

namespace Fenrirex.Steredenn
{
  public class MappingSettingsPage : SettingsPage
  {
    // CONTROLS
    // --------

    // Sprites 
    // --------

    [Header("Sprites")]
    public UISprite swapSprite;
    public UISprite pickSprite;

    // Keyboard
    // --------

    [Header("Keyboard")]
    public GameObject keyboardHeader;
    public GameObject keyboardContainer;

    // Keys
    // ----

    [Header("Keys")]
    public UILabel keyUp;
    public UILabel keyDown;
    public UILabel keyLeft;
    public UILabel keyRight;
    public UILabel keyShoot;
    public UILabel keyPick;
    public UILabel keySwap;
    public UILabel keyPause;

    // Error
    public UILabel errorLabel;

    // PROPERTIES
    // ----------

    private InputManagerScript input;
    /// <summary>
    /// The keyboard binding is edited in place; Start takes it from InputManagerScript, and
    /// UpdateKeyboardMapping pushes it back and saves.
    /// </summary>
    private BindingForDevice binding;
    /// <summary>
    /// IsRecording holds from arming until a key is accepted or the cancel timer ends.
    /// IsStoppingRecord covers the 0.1 s after a key is accepted, and together they make
    /// IsCurrentlyRecording.
    /// </summary>
    private bool IsRecording { get; set; }
    private bool IsStoppingRecord { get; set; }

    /// <summary>
    /// Kept so MapNext can stop the stop-window timer when it starts the next recording.
    /// </summary>
    private Coroutine recordingStopperRoutine;
    /// <summary>
    /// Kept so a new error can stop the fade of the previous one.
    /// </summary>
    private Coroutine errorRoutine;

    /// <summary>
    /// keyBlinker blinks the label of the row being recorded and is updated each frame from Update.
    /// </summary>
    private Blinker keyBlinker;
    private Blinker errorBlinker;

    /// <summary>
    /// The action to call when a key is pressed.
    /// </summary>
    private Action<KeyCode> OnKeyRecorded;

    /// <summary>
    /// Kept so OnDestroy can take it off the static device event.
    /// </summary>
    private Action<InControl.InputDevice> OnDeviceChanged;

    // ACTIONS
    // -------

    public override void Start()
    {
      // Init gamepad controls
      OnDeviceChanged = d =>
      {
        RefreshGamepad();
      };
      // The handler is subscribed to a static event, so OnDestroy removes it; RefreshGamepad also
      // runs once now for the current device.
      InControl.InputManager.OnActiveDeviceChanged += OnDeviceChanged;
      RefreshGamepad();

      // Init bindings
      input = FindObjectOfType<InputManagerScript>();
      // The binding must be set before ResetAllLabels, which reads it.
      binding = input.KeyboardBinding;

      keyBlinker = new Blinker(0.02f);

      // Labels
      ResetAllLabels();

      // Hide error
      errorLabel.gameObject.SetActive(false);

      // base.Start starts the one-frame timer that ends isInitializing.
      base.Start();
    }

    private void OnDestroy()
    {
      InControl.InputManager.OnActiveDeviceChanged -= OnDeviceChanged;
    }

    public void Update()
    {
      if (IsRecording)
      {
        // Blink key mapping
        var label = ConvertMappingToLabel(ConvertIndexToMapping(currentIndex));
        // Only rows 1 to 8 start a recording, so the current row maps to one of the key labels
        // here.
        keyBlinker.Update(label);
      }
    }

    public override void MoveLeftOrRight(UIHorizontalDirection direction)
    {
      // Gamepad: Pick/swap
      switch (currentIndex)
      {
        // Only row 0 reacts to left and right; every other row ignores them.
        case 0:
          ChangeGamepad(direction);
          break;
      }
    }

    public override void OnAction()
    {
      // Disallow while recording
      if (IsCurrentlyRecording()) return;

      // Action only when submit
      if (UIController.SubmitWasPressed())
      {
        // Rows 1 to 8 record the key for their row, row 9 resets all keys, and row 0 has no submit
        // action.
        switch (currentIndex)
        {
          // Start recording
          case 1:
          case 2:
          case 3:
          case 4:
          case 5:
          case 6:
          case 7:
          case 8:
            // Sound first, then arm recording; the key arrives on a later frame through OnGUI.
            settingsPanel.TriggerToggle();
            RecordKeyboardMapping(ConvertIndexToMapping(currentIndex));
            break;

          // Reset mappings
          case 9:
            settingsPanel.TriggerToggle();
            ResetAllMappings();
            break;
        }
      }
    }

    // Disallow move when recording
    public override void OnTop() { if (!IsCurrentlyRecording()) base.OnTop(); }
    public override void OnBottom() { if (!IsCurrentlyRecording()) base.OnBottom(); }
    public override void OnLeft() { if (!IsCurrentlyRecording()) base.OnLeft(); }
    public override void OnRight() { if (!IsCurrentlyRecording()) base.OnRight(); }

    protected override void DisplayCurrentControls()
    {
      switch (currentIndex)
      {
        case 0:
          // Row 0 shows chooser controls without submit, matching its left/right-only behavior;
          // rows 1 to 9 show toggle controls.
          settingsPanel.DisplayChooserControls(showSubmit: false); // Select
          break;

        case 1:
        case 2:
        case 3:
        case 4:
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
          settingsPanel.DisplayToggleControls(); // Record/Reset
          break;
      }
    }

    // Gamepad
    // -------

    private void RefreshGamepad()
    {
      SettingsPanel.ChangeGamepadControls(swapSprite, pickSprite);
    }

    private void ChangeGamepad(UIHorizontalDirection direction)
    {
      // Either direction flips gamepadInverseXY, since there are only two layouts. The save is
      // skipped while isInitializing is still true, but the sprites are refreshed either way.
      ActionChooser(direction);

      if (!isInitializing)
      {
        GameSaveHandler.Settings.gamepadInverseXY = !GameSaveHandler.Settings.gamepadInverseXY;
        GameSaveHandler.SaveGame();
      }

      RefreshGamepad();
    }

    // Keyboard
    // -------

    private void RecordKeyboardMapping(KeyMapping mapping)
    {
      IsRecording = true;
      // Armed at the end of this frame, so the submit press that started the recording is not
      // taken as the key by this frame's OnGUI.
      StartCoroutine(Timer.NextFrame(() =>
      {
        OnKeyRecorded = (code) =>
        {
          HandleKeyboardMapping(mapping, code);
        };
      }));
    }

    private void HandleKeyboardMapping(KeyMapping mapping, KeyCode code)
    {
      // Set mapping
      var success = SetBinding(mapping, code);
      // A rejected key, either None or one already bound elsewhere, returns here with the callback
      // still armed, so the next key press is tried instead.
      if (!success) return;
      UpdateKeyboardMapping();

      // Blink over
      OnKeyRecorded = null;
      // Clearing the callback stops OnGUI from recording again. IsStoppingRecord keeps
      // IsCurrentlyRecording true for 0.1 s of real time after IsRecording drops.
      IsRecording = false;
      IsStoppingRecord = true;
      recordingStopperRoutine = StartCoroutine(Timer.StartRealtime(0.1f, () => 
      {
        IsStoppingRecord = false;
      }));
      // MapNext then runs after 0.01 s of real time, before that stop window ends.
      ResetLabelsAlpha();

      // Wait, and move to next
      StartCoroutine(Timer.StartRealtime(0.01f, MapNext));
    }

    private void UpdateKeyboardMapping()
    {
      // Pushes the edited binding to the live input manager, copies it into the saved bindings,
      // then writes the save.
      input.UpdateKeyboardBinding(binding);
      GameSaveHandler.Bindings.SetBinding(binding);
      GameSaveHandler.SaveGame();
    }

    private void CancelKeyboardMapping()
    {
      // Flags are cleared after 0.1 s of real time, so navigation and actions stay blocked until
      // then; label alphas are reset at the same moment.
      StartCoroutine(Timer.StartRealtime(0.1f, () => 
      {
        IsRecording = false;
        IsStoppingRecord = false;
        ResetLabelsAlpha();
      }));
    }

    private void MapNext()
    {
      // Map next
      var mapping = ConvertIndexToMapping(currentIndex + 1);
      // The chain ends after Pause, because index 8 plus one is 9, which maps to None. After Shoot
      // on row 5, row 6 maps to Pick, so recording moves there.
      if (mapping != KeyMapping.None)
      {
        // Cancel old record
        if (recordingStopperRoutine != null)
        {
          StopCoroutine(recordingStopperRoutine);
        }
        // The stop window is cleared before OnBottom; otherwise the OnBottom override would see
        // IsCurrentlyRecording and refuse to move.
        IsStoppingRecord = false;

        // Move and record
        OnBottom();
        // currentIndex has moved down by one, so this records the row that OnBottom selected.
        RecordKeyboardMapping(ConvertIndexToMapping(currentIndex));
      }
    }

    // Error
    // -----
    
    private void DisplayError(string key)
    {
      // Cancel old display
      if (errorRoutine != null)
      {
        // Stopping the previous fade lets a new error start again at full alpha.
        StopCoroutine(errorRoutine);
      }

      // Display
      errorLabel.text = I18n.GetString(key).ToUpper();
      // The label fades from 1 to 0 over 1.3 s of real time, then is deactivated.
      errorLabel.alpha = 1f;
      errorLabel.gameObject.SetActive(true);
      
      // Hide
      errorRoutine = StartCoroutine(Interpolators.CurveRealtime(
        Interpolators.EaseInCurve, 
        from: 1f, to: 0f, duration: 1.3f,
        handler: step =>
        {
          errorLabel.alpha = step;
        },
        onComplete: () =>
        {
          errorLabel.gameObject.SetActive(false);
        }
      ));
    }

    // Actions
    // -------

    private void ResetAllMappings()
    {
      // Change binding
      binding.up = KeyCode.UpArrow;
      binding.down = KeyCode.DownArrow;
      binding.left = KeyCode.LeftArrow;
      binding.right = KeyCode.RightArrow;
      binding.shoot = KeyCode.X;
      binding.pick = KeyCode.Space;
      binding.swap = KeyCode.C;
      binding.start = KeyCode.P;

      // Change texts
      ResetAllLabels();
      // Labels are refreshed from the defaults first, then the binding is pushed and saved.
      UpdateKeyboardMapping();
    }

    /// <summary>
    /// Resets all labels based on current keyboard binding.
    /// </summary>
    private void ResetAllLabels()
    {
      keyUp.text = binding.up.ToString().ToUpper();
      keyDown.text = binding.down.ToString().ToUpper();
      keyLeft.text = binding.left.ToString().ToUpper();
      keyRight.text = binding.right.ToString().ToUpper();
      keyShoot.text = binding.shoot.ToString().ToUpper();
      keyPick.text = binding.pick.ToString().ToUpper();
      keySwap.text = binding.swap.ToString().ToUpper();
      keyPause.text = binding.start.ToString().ToUpper();
      ResetLabelsAlpha();
    }

    private void ResetLabelsAlpha()
    {
      keyUp.alpha = 1f;
      keyDown.alpha = 1f;
      keyLeft.alpha = 1f;
      keyRight.alpha = 1f;
      keyShoot.alpha = 1f;
      keyPick.alpha = 1f;
      keySwap.alpha = 1f;
      keyPause.alpha = 1f;
    }

    #region Converts

    /// <summary>
    /// Returns true if binding was a success.
    /// </summary>
    private bool SetBinding(KeyMapping mapping, KeyCode code)
    {
      // KeyCode.None is rejected, which also covers GUI events that carry no key.
      if (code == KeyCode.None) return false;

      var existingCode = ConvertMappingToKeyCode(mapping);
      // Pressing the key an action already has skips the conflict check. A key that binding
      // reports as bound elsewhere shows the error and is rejected. With Shoot on X, recording
      // Shoot and pressing X succeeds, but recording Pick and pressing X fails.
      if (existingCode != code)
      {
        if (binding.IsAlreadyBound(code))
        {
          DisplayError("Settings_Keyboard_Error");
          return false;
        } 
      }

      // Each mapping writes both the binding field and its label; Pause is stored in
      // binding.start.
      switch (mapping)
      {
        case KeyMapping.MoveUp:
          binding.up = code;
          keyUp.text = code.ToString().ToUpper();
          break;
        case KeyMapping.MoveDown:
          binding.down = code;
          keyDown.text = code.ToString().ToUpper();
          break;
        case KeyMapping.MoveLeft:
          binding.left = code;
          keyLeft.text = code.ToString().ToUpper();
          break;
        case KeyMapping.MoveRight:
          binding.right = code;
          keyRight.text = code.ToString().ToUpper();
          break;
        case KeyMapping.Shoot:
          binding.shoot = code;
          keyShoot.text = code.ToString().ToUpper();
          break;
        case KeyMapping.Pick:
          binding.pick = code;
          keyPick.text = code.ToString().ToUpper();
          break;
        case KeyMapping.Swap:
          binding.swap = code;
          keySwap.text = code.ToString().ToUpper();
          break;
        case KeyMapping.Pause:
          binding.start = code;
          keyPause.text = code.ToString().ToUpper();
          break;
      }

      return true;
    }

    private KeyCode ConvertMappingToKeyCode(KeyMapping mapping)
    {
      switch (mapping)
      {
        case KeyMapping.MoveUp:    return binding.up;
        case KeyMapping.MoveDown:  return binding.down;
        case KeyMapping.MoveLeft:  return binding.left;
        case KeyMapping.MoveRight: return binding.right;
        case KeyMapping.Shoot:     return binding.shoot;
        case KeyMapping.Pick:      return binding.pick;
        case KeyMapping.Swap:      return binding.swap;
        case KeyMapping.Pause:     return binding.start;
        // Mappings outside the eight keys give KeyCode.None.
        default:                   return KeyCode.None;
      }
    }

    private UILabel ConvertMappingToLabel(KeyMapping mapping)
    {
      switch (mapping)
      {
        case KeyMapping.MoveUp:    return keyUp;
        case KeyMapping.MoveDown:  return keyDown;
        case KeyMapping.MoveLeft:  return keyLeft;
        case KeyMapping.MoveRight: return keyRight;
        case KeyMapping.Shoot:     return keyShoot;
        case KeyMapping.Pick:      return keyPick;
        case KeyMapping.Swap:      return keySwap;
        case KeyMapping.Pause:     return keyPause;
        default:                   return null;
      }
    }

    /// <summary>
    /// Rows 1 to 8 map to the eight keys; rows 0 and 9 and any other index give None.
    /// </summary>
    private KeyMapping ConvertIndexToMapping(int index)
    {
      switch (index)
      {
        case 1: return KeyMapping.MoveUp;
        case 2: return KeyMapping.MoveDown;
        case 3: return KeyMapping.MoveLeft;
        case 4: return KeyMapping.MoveRight;
        case 5: return KeyMapping.Shoot;
        case 6: return KeyMapping.Pick;
        case 7: return KeyMapping.Swap;
        case 8: return KeyMapping.Pause;
        default: return KeyMapping.None;
      }
    }
    #endregion

    /// <summary>
    /// This event will hear key presses.
    /// </summary>
    public void OnGUI()
    {
      if (IsRecording)
      {
        // Cancel
        if (UIController.BackWasPressed())
        {
          // Back cancels the recording instead of being recorded as a key.
          CancelKeyboardMapping();
        }

        // Record mapping
        else if (OnKeyRecorded != null)
        {
          // The callback is invoked through a local copy, since the handler may set OnKeyRecorded
          // to null during the call.
          Action<KeyCode> OnKeyRecordedInvoker = OnKeyRecorded;

          // Make sure to trigger left/right shift, because anyKeyDown would not trigger
          // them otherwise
          if (Input.GetKey(KeyCode.LeftShift))
          {
            OnKeyRecordedInvoker(KeyCode.LeftShift);
          }
          else if (Input.GetKey(KeyCode.RightShift))
          {
            OnKeyRecordedInvoker(KeyCode.RightShift);
          }

          // Check keyboard + Mouse buttons
          else if (Input.anyKeyDown)
          {
            KeyCode keyCode = KeyCode.None;

            // Mouse buttons are checked from 0 to 6, and later ones overwrite earlier ones: with
            // buttons 0 and 1 held, Mouse1 is recorded.
            if (Input.GetMouseButton(0)) keyCode = KeyCode.Mouse0;
            if (Input.GetMouseButton(1)) keyCode = KeyCode.Mouse1;
            if (Input.GetMouseButton(2)) keyCode = KeyCode.Mouse2;
            if (Input.GetMouseButton(3)) keyCode = KeyCode.Mouse3;
            if (Input.GetMouseButton(4)) keyCode = KeyCode.Mouse4;
            if (Input.GetMouseButton(5)) keyCode = KeyCode.Mouse5;
            if (Input.GetMouseButton(6)) keyCode = KeyCode.Mouse6;

            // Event check
            if (keyCode == KeyCode.None)
            {
              // With no mouse button held, the key comes from the current GUI event; if that is
              // None, SetBinding rejects it.
              keyCode = Event.current.keyCode;
            }

            OnKeyRecordedInvoker(keyCode);
          }
        }
      }
    }

    public bool IsCurrentlyRecording()
    {
      // Also true during the stop window after a key is accepted.
      return IsRecording || IsStoppingRecord;
    }
  }
}
