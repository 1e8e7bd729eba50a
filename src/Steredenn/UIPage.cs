using UnityEngine;

namespace Fenrirex.Steredenn
{
  /// <summary>
  /// Handles a full page and its different events.
  /// </summary>
  public class UIPage : MonoBehaviour
  {
    public virtual void OnAction()
    {
    }

    public virtual void OnTop()
    {
    }

    public virtual void OnBottom()
    {
    }

    public virtual void OnLeft()
    {
    }

    public virtual void OnRight()
    {
    }
  }
}
