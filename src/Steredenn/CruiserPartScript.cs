/*
 * A cruiser boss part that adds nothing to BossPartScript.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class CruiserPartScript : BossPartScript
    {
    }
}
