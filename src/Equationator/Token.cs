namespace Equationator
{
	// Token of information parsed from text
	public class Token
	{
		/// <summary>
		/// Text and type are fixed at construction.
		/// </summary>
		public Token (string myText, TokenType myType)
		{
			TokenText = myText;
			TypeOfToken = myType;
		}

		// Getters & Setters
		public string TokenText { get; private set; }

		public TokenType TypeOfToken { get; private set; }
	}
}
