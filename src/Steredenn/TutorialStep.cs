using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Base for the tutorial's steps: enabled first, then activated, then polled until ended. The
    /// first step under the steps' parent plays them all in order.
    /// </summary>
    public abstract class TutorialStep : MonoBehaviour
    {
        /// <summary>
        /// Key of the text shown, with the submit button, when the step is activated; none when
        /// empty.
        /// </summary>
        public string startKey;

        /// <summary>
        /// Control prompts shown while the step runs.
        /// </summary>
        public List<DynamicButton.ActionButton> controls = new List<DynamicButton.ActionButton>();

        /// <summary>
        /// Panel that shows the step's texts.
        /// </summary>
        protected TutorialTextPanel textPanel;

        private TutorialControlPanel controlPanel;

        void Start()
        {
            TutorialStep[] steps = transform.parent.GetComponentsInChildren<TutorialStep>();
            if (steps[0] == this)
            {
                StartCoroutine(PlaySteps(steps));
            }
        }

        private IEnumerator PlaySteps(TutorialStep[] steps)
        {
            foreach (TutorialStep step in steps)
            {
                step.Enable();
                step.Activate();

                while (!step.IsEnded())
                {
                    yield return null;
                }

                step.controlPanel.Hide();
            }

            Logger.Log("TUTORIAL - Done", "default");
            GameSaveHandler.Save.game.tutorialDone = true;
            GameSaveHandler.SaveGame();

            SceneManager.LoadScene("Game");
        }

        public virtual void Enable()
        {
            enabled = true;
            textPanel = FindObjectOfType<TutorialTextPanel>();
            controlPanel = FindObjectOfType<TutorialControlPanel>();
        }

        public virtual void Activate()
        {
            textPanel.Show(startKey);
            if (!string.IsNullOrEmpty(startKey))
            {
                textPanel.ShowButton();
            }

            if (controls.Count > 0)
            {
                controlPanel.ShowControls(controls);
            }
        }

        public abstract bool IsEnded();

        /// <summary>
        /// True on the frame the submit control is pressed.
        /// </summary>
        protected bool WasSubmitPressed()
        {
            return UIController.SubmitWasPressed();
        }
    }
}
