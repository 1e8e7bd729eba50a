using System.Collections.Generic;
using System.Linq;
using Equationator;
using UnityEngine;

namespace BulletMLLib
{
	/// <summary>
	/// A bullet, or the top of a pattern, run by BulletML. Its actions run frame by frame, counted in 60 fps
	/// frames through GameManager.TimeAdapter, and it moves by its direction, speed and acceleration.
	/// Directions are radians in the pattern's frame, clockwise from up (from right in a horizontal pattern,
	/// which is a vertical one turned a quarter clockwise); speeds are world units per frame; horizontal and
	/// vertical accelerations count right and down in that frame.
	/// </summary>
	public abstract class Bullet
	{
		// Speed of a shot that gives none, and of the shot before the first for a sequence
		const float DefaultSpeed = 1f;

		// A running action: its steps, each giving the frames to wait after it, and the frames left
		class Task
		{
			public IEnumerator<float> Steps;
			public float Wait;
		}

		readonly List<Task> tasks = new List<Task> ();
		readonly FireData fireData = new FireData ();
		ENodeType orientation;

		// Changes in progress: the amount per frame and the frames left
		float directionStep, directionFrames, speedStep, speedFrames, accelFrames;
		Vector2 acceleration, accelStep;

		public float Direction { get; set; }

		public float Speed { get; set; }

		// Where the bullet is, in the world
		protected abstract Vector2 Position { get; }

		// What aimed shots aim at, in the world; null if nothing
		protected abstract Vector2? Target { get; }

		// A new bullet at this one's position, with the label of its bullet element
		protected abstract Bullet CreateBullet ( string label, float direction, float speed );

		protected abstract void Trigger ( string name );

		protected abstract void Vanish ();

		/// <summary>
		/// Starts the actions of the pattern labelled top, top1, top2... together.
		/// </summary>
		public void StartPattern ( BulletMLNode pattern )
		{
			orientation = pattern.NodeType;
			foreach (BulletMLNode node in pattern.ChildNodes)
			{
				if (node.Name == ENodeName.action && node.Label.StartsWith ( "top" ))
					StartAction ( node, new float [ 0 ] );
			}
		}

		/// <summary>
		/// Runs this frame's steps and changes; returns the move of this frame, in the world.
		/// </summary>
		public Vector2 Update ()
		{
			float frames = GameManager.TimeAdapter ();
			foreach (Task task in tasks.ToArray ())
			{
				// What is left of a wait carries over, so the timing holds at any frame rate.
				while (task.Wait <= 0f)
				{
					if (!task.Steps.MoveNext ())
					{
						tasks.Remove ( task );
						break;
					}
					task.Wait += task.Steps.Current;
				}
				task.Wait -= frames;
			}

			float k = Mathf.Min ( frames, directionFrames );
			Direction += directionStep * k;
			directionFrames -= k;
			k = Mathf.Min ( frames, speedFrames );
			Speed += speedStep * k;
			speedFrames -= k;
			k = Mathf.Min ( frames, accelFrames );
			acceleration += accelStep * k;
			accelFrames -= k;

			var velocity = new Vector2 ( Mathf.Sin ( Direction ) * Speed, -Mathf.Cos ( Direction ) * Speed ) + acceleration;
			return ToWorld ( velocity ) * frames;
		}

		// From the pattern's frame (y down) to the world's (y up) and back: the same swap both ways
		Vector2 ToWorld ( Vector2 v )
		{
			return orientation == ENodeType.horizontal ? new Vector2 ( -v.y, -v.x ) : new Vector2 ( v.x, -v.y );
		}

		float Aim ()
		{
			Vector2? target = Target;
			if (target == null)
				return Mathf.PI;

			Vector2 d = ToWorld ( target.Value - Position );
			return Mathf.Atan2 ( d.x, -d.y );
		}

		void StartAction ( BulletMLNode action, float [] param )
		{
			tasks.Add ( new Task { Steps = RunAction ( action, param ).GetEnumerator () } );
		}

		// The steps of an action, nested actions and repeats included
		IEnumerable<float> RunAction ( BulletMLNode action, float [] param )
		{
			ParamDelegate values = Params ( param );
			foreach (BulletMLNode node in action.ChildNodes)
			{
				switch (node.Name)
				{
					case ENodeName.repeat:
						int times = ( int ) node.GetChild ( ENodeName.times ).GetValue ( values );
						BulletMLNode repeated = node.ChildNodes.Find ( n => n.Name == ENodeName.action || n.Name == ENodeName.actionRef );
						for (int i = 0; i < times; i++)
						{
							foreach (float wait in RunRef ( repeated, param ))
								yield return wait;
						}
						break;
					case ENodeName.action:
					case ENodeName.actionRef:
						foreach (float wait in RunRef ( node, param ))
							yield return wait;
						break;
					case ENodeName.fire:
					case ENodeName.fireRef:
						Fire ( node, param );
						break;
					case ENodeName.wait:
						yield return node.GetValue ( values );
						break;
					case ENodeName.changeDirection:
						ChangeDirection ( node, values );
						break;
					case ENodeName.changeSpeed:
						ChangeSpeed ( node, values );
						break;
					case ENodeName.accel:
						Accelerate ( node, values );
						break;
					case ENodeName.vanish:
						tasks.Clear ();
						Vanish ();
						yield break;
					case ENodeName.trigger:
						Trigger ( node.Text );
						break;
				}
			}
		}

		IEnumerable<float> RunRef ( BulletMLNode node, float [] param )
		{
			node = Resolve ( node, ref param );
			return RunAction ( node, param );
		}

		void Fire ( BulletMLNode node, float [] param )
		{
			BulletMLNode fire = Resolve ( node, ref param );
			float [] bulletParam = param;
			BulletMLNode bullet = Resolve ( fire.GetChild ( ENodeName.bullet ) ?? fire.GetChild ( ENodeName.bulletRef ), ref bulletParam );

			// The fire's own direction and speed come first, then the bullet's.
			ParamDelegate values = Params ( param );
			ParamDelegate bulletValues = Params ( bulletParam );
			BulletMLNode directionNode = fire.GetChild ( ENodeName.direction );
			ParamDelegate directionValues = values;
			if (directionNode == null)
			{
				directionNode = bullet.GetChild ( ENodeName.direction );
				directionValues = bulletValues;
			}
			BulletMLNode speedNode = fire.GetChild ( ENodeName.speed );
			ParamDelegate speedValues = values;
			if (speedNode == null)
			{
				speedNode = bullet.GetChild ( ENodeName.speed );
				speedValues = bulletValues;
			}

			// Before the first shot, a sequence follows an aimed shot of the default speed.
			if (!fireData.speedInit)
			{
				fireData.srcDir = Aim ();
				fireData.srcSpeed = DefaultSpeed;
				fireData.speedInit = true;
			}

			float direction = directionNode == null ? Aim () : Angle ( directionNode, directionValues, fireData.srcDir );
			float speed = DefaultSpeed;
			if (speedNode != null)
			{
				speed = speedNode.GetValue ( speedValues );
				if (speedNode.NodeType == ENodeType.relative)
					speed += Speed;
				else if (speedNode.NodeType == ENodeType.sequence)
					speed += fireData.srcSpeed;
			}
			fireData.srcDir = direction;
			fireData.srcSpeed = speed;

			Bullet shot = CreateBullet ( bullet.Label, direction, speed );
			shot.orientation = orientation;
			foreach (BulletMLNode action in bullet.ChildNodes)
			{
				if (action.Name == ENodeName.action || action.Name == ENodeName.actionRef)
				{
					float [] actionParam = bulletParam;
					BulletMLNode resolved = Resolve ( action, ref actionParam );
					shot.StartAction ( resolved, actionParam );
				}
			}
		}

		// A direction element's value: aimed (the default), absolute, relative to this bullet, or relative to
		// the previous shot
		float Angle ( BulletMLNode node, ParamDelegate values, float previous )
		{
			float value = node.GetValue ( values ) * Mathf.Deg2Rad;
			switch (node.NodeType)
			{
				case ENodeType.absolute:
					return value;
				case ENodeType.relative:
					return Direction + value;
				case ENodeType.sequence:
					return previous + value;
				default:
					return Aim () + value;
			}
		}

		void ChangeDirection ( BulletMLNode node, ParamDelegate values )
		{
			directionFrames = Mathf.Max ( node.GetChild ( ENodeName.term ).GetValue ( values ), 1f );
			BulletMLNode direction = node.GetChild ( ENodeName.direction );
			if (direction.NodeType == ENodeType.sequence)
			{
				directionStep = direction.GetValue ( values ) * Mathf.Deg2Rad;
			}
			else
			{
				// The shorter way round
				float change = Angle ( direction, values, 0f ) - Direction;
				change -= 2f * Mathf.PI * Mathf.Floor ( ( change + Mathf.PI ) / ( 2f * Mathf.PI ) );
				directionStep = change / directionFrames;
			}
		}

		void ChangeSpeed ( BulletMLNode node, ParamDelegate values )
		{
			speedFrames = Mathf.Max ( node.GetChild ( ENodeName.term ).GetValue ( values ), 1f );
			speedStep = Step ( node.GetChild ( ENodeName.speed ), Speed, values, speedFrames );
		}

		void Accelerate ( BulletMLNode node, ParamDelegate values )
		{
			accelFrames = Mathf.Max ( node.GetChild ( ENodeName.term ).GetValue ( values ), 1f );
			accelStep = new Vector2 (
				Step ( node.GetChild ( ENodeName.horizontal ), acceleration.x, values, accelFrames ),
				Step ( node.GetChild ( ENodeName.vertical ), acceleration.y, values, accelFrames ) );
		}

		// The change per frame that a speed, horizontal or vertical element asks for
		static float Step ( BulletMLNode node, float current, ParamDelegate values, float frames )
		{
			if (node == null)
				return 0f;

			float value = node.GetValue ( values );
			switch (node.NodeType)
			{
				case ENodeType.sequence:
					return value;
				case ENodeType.relative:
					return value / frames;
				default:
					return ( value - current ) / frames;
			}
		}

		// The element that a ref names, with its params solved where the ref stands; other elements as they are
		static BulletMLNode Resolve ( BulletMLNode node, ref float [] param )
		{
			ENodeName target;
			switch (node.Name)
			{
				case ENodeName.actionRef:
					target = ENodeName.action;
					break;
				case ENodeName.bulletRef:
					target = ENodeName.bullet;
					break;
				case ENodeName.fireRef:
					target = ENodeName.fire;
					break;
				default:
					return node;
			}
			ParamDelegate values = Params ( param );
			param = node.ChildNodes.Where ( n => n.Name == ENodeName.param ).Select ( n => n.GetValue ( values ) ).ToArray ();
			return node.FindLabelNode ( node.Label, target );
		}

		// $1..$n from a list of values; a missing one is 0
		static ParamDelegate Params ( float [] param )
		{
			return index => index >= 1 && index <= param.Length ? param [ index - 1 ] : 0f;
		}
	}
}
