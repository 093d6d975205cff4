// Stands in for Unity's "Google Play OBB Downloader" plugin: nothing is downloaded; the main expansion
// file is found once a file "main.*.obb" is in the expansion folder, which is a setting.
using System;
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	private static string expansionFolder = Environment.GetEnvironmentVariable("STANDIN_OBB_FOLDER");

	// Default: "obb" in the data folder.
	public static string ExpansionFolder
	{
		get { return expansionFolder ?? Path.Combine(Application.persistentDataPath, "obb"); }
		set { expansionFolder = value; }
	}

	public static string GetExpansionFilePath()
	{
		return ExpansionFolder;
	}

	public static void FetchOBB()
	{
		Debug.Log("OBB downloader stand-in: nothing to fetch, waiting for main.*.obb in " + ExpansionFolder);
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (!Directory.Exists(expansionFilePath))
			return null;
		string[] files = Directory.GetFiles(expansionFilePath, "main.*.obb");
		return files.Length > 0 ? files[0] : null;
	}
}
