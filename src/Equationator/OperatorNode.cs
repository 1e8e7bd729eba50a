/*
 * Represents a binary arithmetic operator. ParseToken reads one operator token and sets its
 * precedence, and Solve evaluates the Left subtree, then the Right subtree, and combines the two
 * results. Left and Right are set from outside this class.
 */
using System;
using System.Collections.Generic;

namespace Equationator
{
	/// <summary>
	/// A binary operator + - * / %, bound to its two sides by BaseNode.ParseEquation.
	/// </summary>
	public class OperatorNode : BaseNode
	{
		char Operator { get; set; }

		internal BaseNode Left { get; set; }

		internal BaseNode Right { get; set; }

		protected override void ParseToken ( List<Token> tokenList, ref int curIndex, Equation owner )
		{
			Token token = tokenList [ curIndex ];
			if (token.TypeOfToken != TokenType.Operator)
				throw new FormatException ( "Expected an operator before " + token.TokenText );

			Operator = token.TokenText [ 0 ];
			// Only + and - get the addition rank; every other operator character, including / and
			// %, ranks as multiplication.
			OrderOfOperationsValue = ( Operator == '+' || Operator == '-' ) ? PemdasValue.Addition : PemdasValue.Multiplication;
			curIndex++;
		}

		public override float Solve ( ParamDelegate paramCallback )
		{
			float left = Left.Solve ( paramCallback );
			float right = Right.Solve ( paramCallback );
			switch (Operator)
			{
				case '+':
					return left + right;
				case '-':
					return left - right;
				case '*':
					return left * right;
				// Float division by zero gives infinity or NaN rather than an exception.
				case '/':
					return left / right;
				// % gives the float remainder with the sign of the left side: 7 % 3 gives 1, and
				// -7 % 3 gives -1.
				default:
					return left % right;
			}
		}
	}
}
