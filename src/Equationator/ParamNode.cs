using System.Collections.Generic;

namespace Equationator
{
	/// <summary>
	/// A parameter $1..$n, whose value the solver's ParamDelegate gives.
	/// </summary>
	public class ParamNode : BaseNode
	{
		public ParamNode ()
		{
			OrderOfOperationsValue = PemdasValue.Value;
		}

		int Index { get; set; }

		protected override void ParseToken ( List<Token> tokenList, ref int curIndex, Equation owner )
		{
			Index = int.Parse ( tokenList [ curIndex ].TokenText );
			curIndex++;
		}

		public override float Solve ( ParamDelegate paramCallback ) { return paramCallback ( Index ); }
	}
}
