/*
 * A missile launcher that glides each shot from the base launcher to a point inside originArea
 * over 0.2 seconds, then lets the shot's own movement resume. Three rays are cast right from the
 * top, middle and bottom of the area's height. The hit nearest in x whose tag differs from the
 * launcher's sets the target height; with no such hit, the height is random within the area.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class MultiMissileWeapon : LauncherScript
	{
		public Rect originArea;

		protected override ShotScript GetShot ()
		{
			ShotScript shot = base.GetShot();

			Vector3 pos = transform.position;
			Vector2 point = GetTargetPositionInArea(this.originArea);
			pos.x += point.x;
			// x is an offset from the launcher, shifted back 0.3, but y is taken as the absolute
			// height returned below.
			pos.x -= 0.3f;
			pos.y = point.y;

			MoveShot(shot, pos);

			return shot;
		}

		void MoveShot(ShotScript shot, Vector3 newPosition)
		{
			MoveScript movement = shot.GetComponent<MoveScript>();
			// MoveScript is switched off so it does not fight the lerp; the completion callback
			// turns it back on.
			movement.enabled = false;

			Vector3 shotPosition = shot.transform.position;
			StartCoroutine(Interpolators.Curve(Interpolators.EaseOutCurve, 0, 1, 0.2f, (float step) => {
				shot.transform.position = Vector3.Lerp(shotPosition, newPosition, step);
			}, () => {
				movement.enabled = true;
			}));
		}

		Vector2 bot;
		Vector2 mid;
		Vector2 top;
		Vector2 GetTargetPositionInArea(Rect area)
		{
			top = transform.position + new Vector3(0, area.size.y / 2);
			mid = transform.position;
			bot = transform.position - new Vector3(0, area.size.y / 2);

			List<RaycastHit2D> hits = new List<RaycastHit2D>();

			// Each ray looks 20 units straight ahead.
			hits.AddRange(Physics2D.RaycastAll(top, Vector2.right, 20));
			hits.AddRange(Physics2D.RaycastAll(mid, Vector2.right, 20));
			hits.AddRange(Physics2D.RaycastAll(bot, Vector2.right, 20));

			GameObject closestGo = null;
			RaycastHit2D closestHit = new RaycastHit2D();
			foreach (RaycastHit2D hit in hits)
			{
				// Solid colliders count, and so do triggers except those on the Bullets layer.
				if (!hit.collider.isTrigger || (hit.collider.isTrigger && hit.collider.gameObject.layer != LayerMask.NameToLayer("Bullets")))
				{
					if (hit.collider.tag != transform.tag)
					{
						if (closestGo == null || hit.collider.gameObject.transform.position.x < closestGo.transform.position.x)
						{
							closestGo = hit.collider.gameObject;
							closestHit = hit;
						}
					}
				}
			}

			float x = -area.xMax / 2;
			float x2 = area.xMax / 2;
			float y = 0;

			if (closestGo == null)
			{
				float yMin = -area.yMax / 2;
				float yMax = area.yMax / 2;
				y = UnityEngine.Random.Range(yMin, yMax) + transform.position.y;
			}
			else
			{
				// The hit height is kept between the bottom and top ray origins, then jittered by
				// up to 0.1 either way.
				y = Mathf.Clamp(closestHit.point.y, bot.y, top.y) + UnityEngine.Random.Range(-0.1f, 0.1f);
			}

			return new Vector2(UnityEngine.Random.Range(x, x2), y);
		}
	}
}
