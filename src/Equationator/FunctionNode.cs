/*
 * Parses a named function call from the token list by looking it up in the owning equation's
 * function dictionary. Solving it calls that delegate with no arguments.
 */
using System;
using System.Collections.Generic;

namespace Equationator
{
	public class FunctionNode : BaseNode
	{
		// Constructor, just call the parent default, setup Pemdas
		public FunctionNode ()
		{
			// Ranked as a plain value when precedence is worked out.
			OrderOfOperationsValue = PemdasValue.Value;
		}

		// Private properties
		string FunctionName { get; set; }

		FunctionDelegate MyFunction { get; set; }

		// Protected overrides
		protected override void ParseToken (List<Token> tokenList, ref int curIndex, Equation owner)
		{
			FunctionName = tokenList [ curIndex ].TokenText;

			// An unregistered name fails parsing at once, rather than at solve time.
			if (!owner.FunctionDictionary.ContainsKey ( FunctionName ))
				throw new FormatException ( "Unknown function call: " + FunctionName );

			MyFunction = owner.FunctionDictionary [ FunctionName ];
			// Consumes only the name token.
			curIndex++;
		}

		// Public overrides (calls function)
		public override float Solve (ParamDelegate paramCallback) { return MyFunction (); }
	}
}
