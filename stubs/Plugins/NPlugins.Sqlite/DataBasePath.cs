// Stand-in for the NPlugins.Sqlite plug-in: where a database file lives (the app's persistent data folder).
using System.IO;
using UnityEngine;

namespace NPlugins.Sqlite
{
	public static class DataBasePath
	{
		public static string DbPath(string fileName)
		{
			return Path.Combine(Application.persistentDataPath, fileName);
		}
	}
}
