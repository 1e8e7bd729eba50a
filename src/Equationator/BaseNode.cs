using System;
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

		// Reads values and operators up to a closing parenthesis or the end, and binds them into one tree:
		// * / % first, then + -, each from left to right
		internal static BaseNode ParseEquation ( List<Token> tokenList, ref int curIndex, Equation owner )
		{
			var values = new List<BaseNode> { ParseValue ( tokenList, ref curIndex, owner ) };
			var operators = new List<OperatorNode> ();
			while (curIndex < tokenList.Count && tokenList [ curIndex ].TypeOfToken != TokenType.CloseParen)
			{
				var op = new OperatorNode ();
				op.ParseToken ( tokenList, ref curIndex, owner );
				operators.Add ( op );
				values.Add ( ParseValue ( tokenList, ref curIndex, owner ) );
			}

			foreach (PemdasValue order in new [] { PemdasValue.Multiplication, PemdasValue.Addition })
			{
				int i = 0;
				while (i < operators.Count)
				{
					if (operators [ i ].OrderOfOperationsValue == order)
					{
						operators [ i ].Left = values [ i ];
						operators [ i ].Right = values [ i + 1 ];
						values [ i ] = operators [ i ];
						values.RemoveAt ( i + 1 );
						operators.RemoveAt ( i );
					}
					else
					{
						i++;
					}
				}
			}
			return values [ 0 ];
		}

		// Reads one value: a number, a parameter, a function call, a group in parentheses or a negated value
		internal static BaseNode ParseValue ( List<Token> tokenList, ref int curIndex, Equation owner )
		{
			if (curIndex >= tokenList.Count)
				throw new FormatException ( "Missing value at the end" );

			Token token = tokenList [ curIndex ];
			BaseNode node;
			switch (token.TypeOfToken)
			{
				case TokenType.Number:
					node = new NumberNode ();
					break;
				case TokenType.Param:
					node = new ParamNode ();
					break;
				case TokenType.Function:
					node = new FunctionNode ();
					break;
				case TokenType.OpenParen:
					curIndex++;
					node = ParseEquation ( tokenList, ref curIndex, owner );
					if (curIndex >= tokenList.Count)
						throw new FormatException ( "Missing )" );
					curIndex++;
					return node;
				default:
					if (token.TokenText != "-")
						throw new FormatException ( "Unexpected " + token.TokenText );
					node = new NegativeNode ();
					break;
			}
			node.ParseToken ( tokenList, ref curIndex, owner );
			return node;
		}
	}
}
