/*
 * Base for settings pages. It holds the shared panel used for sounds and control hints, marks the
 * first frame as initializing, and provides slider, toggle and chooser helpers that play the
 * panel's sounds. isInitializing is set in Awake and cleared one frame after Start, so subclasses
 * can skip saving during setup.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
  public class SettingsPage : UIListPage
  {
    // Panel
    // -----

    [Header("Panel")]
    public SettingsPanel settingsPanel;

    // PROPERTY
    // --------

    protected bool isInitializing;

    // INIT
    // ----

    public virtual void Awake()
    {
      isInitializing = true;
    }

    public virtual void Start()
    {
      StartCoroutine(Timer.NextFrame(() => 
      {
        isInitializing = false;
      }));
    }

    // ACTIONS
    // -------

    protected void ActionSlider(UISlider slider, UIHorizontalDirection direction)
    {
      // Click only when we move cursor!
      if (direction == UIHorizontalDirection.Right)
      {
        // Each step moves the slider by 0.1. The click sound plays only when the value is not
        // already at that end, so at 1 a Right press plays nothing.
        if (slider.value < 1)
        {
          settingsPanel.TriggerIncrease();
        }
        slider.value += 0.1f;
      }
      else
      {
        if (slider.value > 0)
        {
          settingsPanel.TriggerDecrease();
        }
        slider.value -= 0.1f;
      }
    }

    protected void ActionToggle(UIToggle toggle)
    {
      // Toggles flip only on a submit press.
      if (UIController.SubmitWasPressed())
      {
        toggle.value = !toggle.value;
        settingsPanel.TriggerToggle();
      }
    }

    protected void ActionChooser(UIHorizontalDirection direction)
    {
      if (direction == UIHorizontalDirection.Right)
      {
        settingsPanel.TriggerNext();
      }
      else
      {
        settingsPanel.TriggerPrevious();
      }
    }

    protected void InitSlider(UISlider slider, float initialValue, System.Action<float> handler)
    {
      if (slider != null)
      {
        // Set initial value
        slider.value = initialValue;

        // Handle events: the page's one handler, replaced on each visit rather than added again
        EventDelegate.Set(slider.onChange, () =>
        {
          handler(slider.value);
        });
      }
    }

    protected void InitToggle(UIToggle toggle, bool initialValue, System.Action<bool> handler)
    {
      if (toggle != null)
      {
        // Set initial value
        toggle.value = initialValue;
        
        // Handle events: the page's one handler, replaced on each visit rather than added again
        EventDelegate.Set(toggle.onChange, () =>
        {
          handler(toggle.value);
        });
      }
    }

    protected void PlayToggleSound(bool isChecked)
    {
      // Only checking plays a sound; unchecking is silent.
      if (isChecked)
      {
        SoundsBank.PlayOneShot(SoundsList.UIToggleChecked, transform);
      }
    }
  }
}
