/*
 * Declares the node type for the accel element of a BulletML script.
 */
namespace BulletMLLib
{
	public class AccelNode : BulletMLNode
	{
		public AccelNode () : base ( ENodeName.accel ) { }
	}
}
