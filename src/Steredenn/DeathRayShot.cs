using UnityEngine;

namespace Fenrirex.Steredenn
{	
    /// <summary>
    /// Shot for the Deathray weapon.
    /// </summary>
    public class DeathRayShot : ShotScript
    {
    }
}
