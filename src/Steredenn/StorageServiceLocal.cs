/*
 * Saves and loads objects as BinaryFormatter files in a folder given by DataPath. It reports
 * success or failure through the callback instead of throwing.
 */
namespace Fenrirex.Steredenn
{
	using System;
	using System.IO;
	using System.Runtime.Serialization.Formatters.Binary;
	using UnityEngine;

	public class StorageServiceLocal : StorageService
	{
		public override void Initialize()
		{   	
		}

		public override void Write(string filename, object o, Action<bool> callback)
		{
			bool success = false;
			// The file name is joined to DataPath with "/", so a name holding subfolders needs
			// those folders to exist already.
			var path = DataPath + "/" + filename;

			Logger.Log("STORAGE - Write to " + path);

			try
			{
				using (FileStream fs = File.Create(path))
				{
					BinaryFormatter bf = new BinaryFormatter();
					bf.Serialize(fs, o); 
					fs.Close();
				}

				success = true;
			}
			catch(Exception ex)
			{
				Logger.LogException(ex);
				Logger.LogWarning("STORAGE - Error during write operation!");
			}

			// The callback runs whether the write succeeded or failed, since exceptions are caught
			// above.
			if (callback != null)
			{
				callback(success);
			}
		}

		public override void Read(string filename, Action<object, bool> callback)
		{
			object saveData = null;
			bool success = false;
			var path = DataPath + "/" + filename;

			Logger.Log("STORAGE - Read from " + path);

			try
			{
				// A missing file throws nothing and reports (null, false), the same result as a
				// corrupt one.
				if (File.Exists(path))
				{
					using (FileStream fs = File.OpenRead(path))
					{
						BinaryFormatter bf = new BinaryFormatter();
						saveData = bf.Deserialize(fs);
						fs.Close();
					}

					success = true;
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
				Logger.LogWarning("STORAGE - Invalid or corrupted file!");
				saveData = null;
			}

			if (callback != null)
			{
				callback(saveData, success);
			}
		}

		/// <summary>
		/// This is virtual so subclasses can store files somewhere other than Unity's persistent
		/// data path.
		/// </summary>
		public virtual string DataPath
		{
			get
			{
				return Application.persistentDataPath;   
			}
		}
	}
}
