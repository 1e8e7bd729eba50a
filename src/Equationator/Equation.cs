using System;
using System.Collections.Generic;

namespace Equationator
{
	/// <summary>
	/// An equation parsed from text, with the functions it may call.
	/// </summary>
	public class Equation
	{
		// Functions that the text can call, by name
		public Dictionary<string, FunctionDelegate> FunctionDictionary { get; private set; } = new Dictionary<string, FunctionDelegate> ();

		// Top of the parsed tree
		BaseNode RootNode { get; set; }

		public void AddFunction ( string name, FunctionDelegate function )
		{
			FunctionDictionary [ name ] = function;
		}

		/// <summary>
		/// Reads numbers, + - * / %, parentheses, unary minus, $1..$n parameters and $name function calls into a
		/// tree in the order of operations. A bad text throws a FormatException.
		/// </summary>
		public void Parse ( string equationText )
		{
			List<Token> tokenList = Tokenize ( equationText );
			int curIndex = 0;
			RootNode = BaseNode.ParseEquation ( tokenList, ref curIndex, this );

			// Only a closing parenthesis stops the top level early.
			if (curIndex < tokenList.Count)
				throw new FormatException ( "Unmatched ) in " + equationText );
		}

		/// <summary>
		/// The value of the parsed text; paramCallback gives $1..$n.
		/// </summary>
		public float Solve ( ParamDelegate paramCallback )
		{
			return RootNode.Solve ( paramCallback );
		}

		static List<Token> Tokenize ( string text )
		{
			var tokenList = new List<Token> ();
			int i = 0;
			while (i < text.Length)
			{
				char c = text [ i ];
				int start = i;
				if (char.IsWhiteSpace ( c ))
				{
					i++;
				}
				else if (char.IsDigit ( c ) || c == '.')
				{
					while (i < text.Length && ( char.IsDigit ( text [ i ] ) || text [ i ] == '.' ))
						i++;
					tokenList.Add ( new Token ( text.Substring ( start, i - start ), TokenType.Number ) );
				}
				else if (c == '$')
				{
					// $1 is a parameter, $rand a call to the function "rand".
					start = ++i;
					while (i < text.Length && char.IsLetterOrDigit ( text [ i ] ))
						i++;
					string name = text.Substring ( start, i - start );
					tokenList.Add ( new Token ( name, name.Length > 0 && char.IsDigit ( name [ 0 ] ) ? TokenType.Param : TokenType.Function ) );
				}
				else if ("+-*/%".IndexOf ( c ) >= 0)
				{
					tokenList.Add ( new Token ( c.ToString (), TokenType.Operator ) );
					i++;
				}
				else if (c == '(' || c == ')')
				{
					tokenList.Add ( new Token ( c.ToString (), c == '(' ? TokenType.OpenParen : TokenType.CloseParen ) );
					i++;
				}
				else
				{
					throw new FormatException ( "Unexpected character " + c + " in " + text );
				}
			}
			return tokenList;
		}
	}
}
