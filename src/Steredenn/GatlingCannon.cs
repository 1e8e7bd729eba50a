/*
 * Gatling gun that takes all its behavior from DelayLauncherScript unchanged.
 */
using UnityEngine;

using Fenrirex.Steredenn;

namespace Fenrirex.Steredenn
{
    public class GatlingCannon : DelayLauncherScript
    {
        public GatlingCannon()
        {
        }
    }
}
