using UnityEngine;

namespace Fenrirex.Steredenn
{	
    /// <summary>
    /// Shot for the Lightsaber weapon.
    /// </summary>
    public class LightsaberShot : ShotScript 
    {
    }
}
