/*
 * Base for panels opened over a HierarchyPanel. GoBack raises OnBack with this panel; when there
 * are no subscribers it does nothing.
 */
using UnityEngine;
using System;

namespace Fenrirex.Steredenn
{
    public abstract class PopoverPanel : MasterPanel
    {
        public event Action<PopoverPanel> OnBack;

        public void GoBack()
        {
            if (this.OnBack != null)
            {
                this.OnBack(this);
            }
        }
    }
}
