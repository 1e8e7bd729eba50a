using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Base for the tutorial's steps: enabled first, then activated, then polled until ended.
    /// </summary>
    public abstract class TutorialStep : MonoBehaviour
    {
        /// <summary>
        /// Panel that shows the step's texts.
        /// </summary>
        protected TutorialTextPanel textPanel;

        public virtual void Enable()
        {
            throw new NotImplementedException();
        }

        public virtual void Activate()
        {
            throw new NotImplementedException();
        }

        public abstract bool IsEnded();

        /// <summary>
        /// True on the frame the submit control is pressed.
        /// </summary>
        protected bool WasSubmitPressed()
        {
            throw new NotImplementedException();
        }
    }
}
