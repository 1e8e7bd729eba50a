/*
 * Leaf node holding a constant: it reads one number token as a float and returns that same value
 * from Solve, ignoring the parameter callback.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Equationator
{
	/// <summary>
	/// A number written in the text.
	/// </summary>
	public class NumberNode : BaseNode
	{
		public NumberNode ()
		{
			OrderOfOperationsValue = PemdasValue.Value;
		}

		float Number { get; set; }

		protected override void ParseToken ( List<Token> tokenList, ref int curIndex, Equation owner )
		{
			// The invariant culture makes "1.5" mean one and a half on any machine; text that is
			// not a number throws a FormatException.
			Number = float.Parse ( tokenList [ curIndex ].TokenText, CultureInfo.InvariantCulture );
			curIndex++;
		}

		public override float Solve ( ParamDelegate paramCallback ) { return Number; }
	}
}
