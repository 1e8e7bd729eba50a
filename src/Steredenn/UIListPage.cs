/*
 * Vertical list navigation over selector widgets. currentIndex is clamped to 0 through
 * selectors.Count - 1, and every change hides all selectors, shows and triggers the current one,
 * then lets the subclass redraw its control hints. Left and right become MoveLeftOrRight calls
 * with a direction, for subclasses to handle.
 */
using System.Collections.Generic;

namespace Fenrirex.Steredenn
{
  public class UIListPage : UIPage
  {
    // PROPERTIES
    // ----------

    /// <summary>
    /// The elements to switch while moving up and down.
    /// </summary>
    public List<SelectorWidget> selectors;

    /// <summary>
    /// The current element.
    /// </summary>
    protected int currentIndex;

    // ACTIONS
    // -------

    public virtual void OnEnable()
    {
      DisplayCurrentControls();

      // On enable, the selector for the kept index is shown again.
      ActiveSelector();
    }

    public virtual void MoveLeftOrRight(UIHorizontalDirection direction)
    {
      // Nothing here, just a click
    }

    protected virtual void DisplayCurrentControls()
    {
    }

    // EVENTS
    // ------

    // Return dir for higher polymorphism

    public override void OnLeft()
    {
      MoveLeftOrRight(UIHorizontalDirection.Left);
    }

    public override void OnRight()
    {
      MoveLeftOrRight(UIHorizontalDirection.Right);
    }

    public override void OnTop()
    {
      // Clamped at both ends: at 0, Top stays at 0, and with ten selectors at 9, Bottom stays at
      // 9. The selector is re-triggered either way.
      currentIndex--;
      if (currentIndex <= 0)
      {
        currentIndex = 0;
      }

      ChangeIndex();
    }

    public override void OnBottom()
    {
      currentIndex++;
      if (currentIndex >= selectors.Count)
      {
        currentIndex = selectors.Count - 1;
      }

      ChangeIndex();
    }

    private void ChangeIndex()
    {
      ActiveSelector();
      DisplayCurrentControls();
    }

    protected void ActiveSelector()
    {
      HideSelectors();
      var selector = selectors[currentIndex];
      if (selector != null)
      {
        selector.gameObject.SetActive(true);
        selector.Trigger();
      }
    }

    private void HideSelectors()
    {
      foreach (var selector in selectors)
      {
        selector.gameObject.SetActive(false);
      }
    }
  }
}
