/*
 * Declares the achievement operations a platform backend must provide, plus a sealed variant whose
 * every method does nothing, so callers can hold a service even when no backend is present.
 */
namespace Fenrirex.Steredenn
{
	public abstract class AchievementService
	{
		public abstract void Initialize();
		public abstract void UpdateStatsAndAchievements();
		public abstract void RequestUpdate();
		public abstract void Unlock(string achievementId);
		public abstract void ShowAchievementsUI();
		public abstract void UnlockULTRAWARRIOR();
		/// <summary>
		/// Shutdown alone has an empty default, so subclasses need not override it.
		/// </summary>
		public virtual void Shutdown() {}
	}

	public sealed class AchievementServiceEmpty : AchievementService
	{
		public override void Initialize() {}
		public override void UpdateStatsAndAchievements() {}
		public override void RequestUpdate() {}
		public override void Unlock(string achievementId) {}
        public override void UnlockULTRAWARRIOR() { }
        public override void ShowAchievementsUI() {}
	}
}
