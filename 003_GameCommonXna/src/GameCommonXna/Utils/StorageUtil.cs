/*
 * Saves or loads a byte array as a file inside a folder and reports the outcome to a callback as
 * SUCCESS or ERROR. Both calls run synchronously. While the Guide is visible they do nothing at
 * all, not even call the callback. The request arguments are kept in fields so the Done methods
 * can read them.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace GameCommonXna.Utils
{
	public class StorageUtil
	{
		public static readonly int SUCCESS = 0;
		public static readonly int ERROR = 1;

		/// <summary>
		/// state is SUCCESS or ERROR; data is null when the load failed.
		/// </summary>
		public delegate void LoadComplete(int state, byte[] data);

		public delegate void SaveComplete(int state);

		SaveComplete saveComplete;
		LoadComplete loadComplete;

		String storageName;
		String fileName;
		byte[] storageData;

		public StorageUtil()
		{
		}

		public void Save(String storageName, String fileName, byte[] storageData, SaveComplete saveComplete)
		{
			if (!Guide.IsVisible)
			{
				this.storageName = storageName;
				this.fileName = fileName;
				this.storageData = storageData;
				this.saveComplete = saveComplete;
				SaveDone(null);
			}
		}

		// XNA の Storage はないため、storageName のフォルダに fileName として書き込む
		private void SaveDone(IAsyncResult result)
		{
			int state = SUCCESS;
			try
			{
				// Creates the folder if it is missing. Any exception from creating the folder or
				// writing the file turns into ERROR.
				Directory.CreateDirectory(storageName);
				File.WriteAllBytes(Path.Combine(storageName, fileName), storageData);
			}
			catch (Exception)
			{
				state = ERROR;
			}
			// Runs on the calling thread before Save returns.
			saveComplete(state);
		}

		public void Load(String storageName, String fileName, LoadComplete loadComplete)
		{
			if (!Guide.IsVisible)
			{
				this.storageName = storageName;
				this.fileName = fileName;
				// Reset first so a failed read hands null to the callback.
				this.storageData = null;
				this.loadComplete = loadComplete;
				LoadDone(null);
			}
		}

		private void LoadDone(IAsyncResult result)
		{
			int state = SUCCESS;
			try
			{
				storageData = File.ReadAllBytes(Path.Combine(storageName, fileName));
			}
			catch (Exception)
			{
				state = ERROR;
			}
			loadComplete(state, storageData);
		}
	}
}
