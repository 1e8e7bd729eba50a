/*
 * Defines the save-storage contract: write an object under a file name, read it back, and report
 * each result through a callback.
 */
namespace Fenrirex.Steredenn
{
	using System;

	public abstract class StorageService
	{
		public abstract void Initialize();

		public abstract void Write(string filename, object o, Action<bool> callback);

		public abstract void Read(string filename, Action<object, bool> callback);

		public virtual void CleanUp()
		{
		}

		public virtual void Shutdown()
		{
		}
	}
}
