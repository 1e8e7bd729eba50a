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

		public void AddFunction ( string name, FunctionDelegate function )
		{
			throw new NotImplementedException ();
		}
	}
}
