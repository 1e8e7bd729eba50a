/*
 * Holds one leaderboard row, with rank, player, points and run details, and writes and reads it
 * field by field for .NET serialization. Entries are ordered by points only. Steam reads fill in
 * the avatar afterwards, and listeners hear about it through OnAvatarLoaded.
 */
namespace Fenrirex.Steredenn
{
	using System;
    using System.Runtime.Serialization;
	using UnityEngine;
	using UnityEngine.SocialPlatforms;

	[Serializable]
	public class LeaderboardEntry : ISerializable, IComparable<LeaderboardEntry>
	{
		public int rank;
		public string userId;
		public string name;
		public long points;
		public int level;
		public int run;
		public WeaponEnum wpn1;
		public WeaponEnum wpn2;
		public int seed;
		public UpgradeType[] upgrades;

		public event Action<Sprite> OnAvatarLoaded;

		/// <summary>
		/// Starts with rank -1 and userId "-1", which Equals treats as a row with no real user.
		/// </summary>
		public LeaderboardEntry()
		{
			rank = -1;
			userId = "-1";
			name = string.Empty;
			points = 0;
		}

		public LeaderboardEntry(int rank, string userId, string name, long points, int level, int run, WeaponEnum wpn1, WeaponEnum wpn2, UpgradeType[] upgrades, int seed = 0)
		{
			this.rank = rank;
			this.userId = userId;
			this.name = name;
			this.points = points;
			this.level = level;
			this.run = run;
			this.wpn1 = wpn1;
			this.wpn2 = wpn2;
			// A null upgrade array is replaced by an empty one, so code that reads the upgrades
			// from an entry built here always gets an array.
			this.upgrades = upgrades ?? new UpgradeType[0];
			this.seed = seed;
		}

		/// <summary>
		/// Reads back whatever keys GetObjectData wrote, in any order; a field whose key is missing
		/// keeps its default value.
		/// </summary>
		protected LeaderboardEntry(SerializationInfo info, StreamingContext context)
		{
			SerializationEntry entry;
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                entry = enumerator.Current;
                switch (entry.Name)
                {
                    case "rank":
                        rank = (int) entry.Value;
                        break;
                    case "userId":
                        userId = (String) entry.Value;
                        break;
                    case "name":
                        name = (String) entry.Value;
                        break;
                    case "points":
                        points = (long) entry.Value;
						break;
					case "level":
						level = (int)entry.Value;
						break;
					case "run":
						run = (int)entry.Value;
						break;
					case "wpn1":
						wpn1 = (WeaponEnum)(int)entry.Value;
						break;
					case "wpn2":
						wpn2 = (WeaponEnum)(int)entry.Value;
						break;
					case "seed":
						seed = (int) entry.Value;
						break;
					// The length key is followed by one "upgrades[i]" int per slot, and each slot
					// is read directly with GetInt32 rather than through the enumerator.
					case "upgrades.Length":
						var length = (int)entry.Value;
						upgrades = new UpgradeType[length];
						for (int i = 0; i < length; i++)
						{
							upgrades[i] = (UpgradeType) info.GetInt32("upgrades[" + i +"]");
						}
						break;
                }
            }
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("rank", rank);
			info.AddValue("userId", userId);
			info.AddValue("name", name);
			info.AddValue("points", points);
			info.AddValue("level", level);
			info.AddValue("run", run);
			info.AddValue("wpn1", wpn1);
			info.AddValue("wpn2", wpn2);
			info.AddValue("seed", seed);

			// An empty or null upgrade array writes no keys, so after reading, upgrades stays
			// null.
			if (upgrades != null && upgrades.Length > 0)
			{
				info.AddValue("upgrades.Length", upgrades.Length);
				
				for (int i = 0; i < upgrades.Length; i++)
				{
					info.AddValue("upgrades[" + i + "]", upgrades[i]);
				}
			}
		}

		public override string ToString()
		{
			// Points are zero-padded to nine digits, so 1234 shows as "000001234".
			return String.Format("{0} {1}", name, points.ToString("000000000"));
		}

		/// <summary>
		/// Sorts in ascending order of points. Rank, name and id play no part, so two rows with
		/// equal points compare as 0.
		/// </summary>
		public int CompareTo(LeaderboardEntry scoreLine)
		{
			if (this.points > scoreLine.points)
			{
				return 1;
			}

			if (this.points == scoreLine.points)
			{
				return 0;
			}

			return -1;
		}

		/// <summary>
		/// If the other entry has a real id, the two rows match on name and points. If its id is
		/// "-1", they match on userId and points instead.
		/// </summary>
		public override bool Equals(object obj)
		{
			var user = obj as LeaderboardEntry;

			if (user == null)
			{
				return false;
			}
			else if (user.userId != "-1")
			{
				return user.name == name && user.points == points;
			}
			else
			{
				return user.userId == userId && user.points == points;
			}
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public void SetAvatar(Sprite avatar)
		{
			Avatar = avatar;
			OnAvatarLoaded.Raise(Avatar);
		}

		public Sprite Avatar { get; private set; }

		public object UserIdObject { get; set; }

		/// <summary>
		/// Takes the upper 32 bits of points. For example, 5,000,000,000 &gt;&gt; 32 gives 1.
		/// </summary>
		public int UberScore { get { return (int) (points >> 32); } }


	}
}
