using System;
using Equationator;

namespace BulletMLLib
{
	public class BulletMLEquation : Equation
	{
		public BulletMLEquation ()
		{
			// Names that scripts can call. rank needs GameManager.GameDifficulty assigned.
			AddFunction ( "rand", RandomValue );
			AddFunction ( "rank", GameDifficulty );
		}

		// Add to the default method lib
		static Random g_Random = new Random ( DateTime.Now.Millisecond );

		// Get a random value from 0.0 to 1.0
		public float RandomValue () { return ( float )g_Random.NextDouble (); }

		public float GameDifficulty () { return GameManager.GameDifficulty (); }
	}
}
