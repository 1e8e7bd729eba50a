using System.Collections.Generic;

namespace Equationator
{
	/// <summary>
	/// A unary minus and the value after it; it binds before any operator.
	/// </summary>
	public class NegativeNode : BaseNode
	{
		public NegativeNode ()
		{
			OrderOfOperationsValue = PemdasValue.Value;
		}

		BaseNode Value { get; set; }

		protected override void ParseToken ( List<Token> tokenList, ref int curIndex, Equation owner )
		{
			curIndex++;
			Value = ParseValue ( tokenList, ref curIndex, owner );
		}

		public override float Solve ( ParamDelegate paramCallback ) { return -Value.Solve ( paramCallback ); }
	}
}
