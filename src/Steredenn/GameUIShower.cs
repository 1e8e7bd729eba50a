/*
 * Shows the game HUD one second after this object starts, through the GameUI instance.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class GameUIShower : MonoBehaviour
    {

        private void Start()
        {
            StartCoroutine(Timer.Start(1f, () =>
            {
                GameUI.instance.ShowGameUI();
            }));
        }
    }
}
