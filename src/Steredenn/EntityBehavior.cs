using System;
using System.Collections.Generic;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// A movement pattern: the points an entity goes through, in order.
    /// </summary>
    [Serializable]
    public class EntityBehavior
    {
        public List<PatternPoint> points = new List<PatternPoint>();
    }
}
