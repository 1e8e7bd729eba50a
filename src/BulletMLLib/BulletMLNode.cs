namespace BulletMLLib
{
	/// <summary>
	/// Base of the nodes of a parsed BulletML pattern.
	/// </summary>
	public class BulletMLNode
	{
		public BulletMLNode ( ENodeName nodeType )
		{
			throw new System.NotImplementedException ();
		}
	}
}
