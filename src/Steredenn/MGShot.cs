using UnityEngine;

namespace Fenrirex.Steredenn
{	
    /// <summary>
    /// Shot for the MG weapon.
    /// </summary>
    public class MGShot : ShotScript {}
}
