using System.Collections.Generic;

namespace Equationator
{
	/// <summary>
	/// Base of the nodes of a parsed equation.
	/// </summary>
	public abstract class BaseNode
	{
		// Priority of the node in the order of operations
		public PemdasValue OrderOfOperationsValue { get; protected set; }

		// Reads the node from the tokens at curIndex and moves curIndex past them
		protected abstract void ParseToken ( List<Token> tokenList, ref int curIndex, Equation owner );

		public abstract float Solve ( ParamDelegate paramCallback );
	}
}
