/*
 * Holds the speed, direction and speed-init flag used when firing a bullet.
 */
namespace BulletMLLib
{
	public class FireData
	{
		public float srcSpeed;
		public float srcDir;
		public bool speedInit;
	}
}
