/*
 * Keeps a list of leaderboard rows and writes it out as a count followed by one value per index.
 * Reorder sorts the rows from best to worst and numbers them again.
 */
namespace Fenrirex.Steredenn
{
	using System.Linq;
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	/// <summary>
	/// Models a list of score line that represents any leaderboard.
	/// </summary>
	[Serializable]
	public class LeaderboardEntryList : List<LeaderboardEntry>, ISerializable
	{
		public LeaderboardEntryList()
			: base()
		{
		}

		/// <summary>
		/// Reads back exactly the "Count" and "this[i]" keys that GetObjectData writes, so the two
		/// must keep the same key format.
		/// </summary>
		protected LeaderboardEntryList(SerializationInfo info, StreamingContext context)
		{
			int length = info.GetInt32("Count");

			for (int i = 0; i < length; i++)
			{
				var val = (LeaderboardEntry)info.GetValue("this[" + i + "]", typeof(LeaderboardEntry));
				this.Add(val);
			}
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Count", this.Count);

			for (int i = 0; i < this.Count; i++)
			{
				info.AddValue("this[" + i + "]", this[i]);
			}
		}

		/// <summary>
		/// Sorts by points, highest first, then clears the list and adds the rows back with ranks
		/// 1, 2, 3 and so on. Rows with equal points still get distinct ranks, in the order the
		/// sort keeps them.
		/// </summary>
		public void Reorder()
		{
			var p = (from s in this
				orderby s.points descending
				select s).ToList();

			this.Clear();
			var r = 1;

			foreach (var e in p)
			{
				e.rank = r;
				this.Add(e);
				r++;
			}
		}

	}
}
