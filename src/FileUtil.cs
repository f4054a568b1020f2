using System.IO;
using System.Text;
using MiniJSON;
using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// Reads and writes plain JSON files by name in Application.persistentDataPath.
	/// </summary>
	public static class FileUtil
	{
		public static void SaveJson(string fileName, object json)
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(GetPath(fileName), Json.Serialize(json), Encoding.UTF8);
		}

		public static bool Exists(string fileName)
		{
			return File.Exists(GetPath(fileName));
		}

		/// <summary>
		/// Gives what MiniJSON reads from the file: Dictionary, List, string, long, double, bool or
		/// null.
		/// </summary>
		public static object LoadJson(string fileName)
		{
			return Json.Deserialize(File.ReadAllText(GetPath(fileName), Encoding.UTF8));
		}

		private static string GetPath(string fileName)
		{
			return Path.Combine(Application.persistentDataPath, fileName);
		}
	}
}
