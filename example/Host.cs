// Does the part of Unity's player that comes before the first frame: loads the data assets,
// builds the prefabs and registers every scene's builder.
using System;
using System.IO;
using UnityEngine;

public static class Host
{
	static bool s_setUp;

	// root: the folder holding Assets/ (found by walking up from the program and the current folder when null).
	public static void Setup(string root = null)
	{
		if (s_setUp)
			return;
		s_setUp = true;

		string dir = root != null ? Path.Combine(root, "Assets") : FindAssets(AppContext.BaseDirectory) ?? FindAssets(Directory.GetCurrentDirectory());
		if (dir == null || !Directory.Exists(dir))
			throw new DirectoryNotFoundException("No Assets folder found");

		Assets.Create(dir);
		Prefabs.Build();
		Assets.Fill();

		Engine.RegisterScene("Splash", Scenes.Splash);
		Engine.RegisterScene("Title", Scenes.Title);
		Engine.RegisterScene("IntroStory", Scenes.IntroStory);
		Engine.RegisterScene("Stage1", GameScene.Build);
		Engine.RegisterScene("OutroStory", Scenes.OutroStory);
		Engine.RegisterScene("Trailer", Scenes.Trailer);
		Engine.RegisterScene("HexGridTest", Scenes.HexGridTest);
	}

	static string FindAssets(string from)
	{
		for (DirectoryInfo d = new DirectoryInfo(from); d != null; d = d.Parent)
		{
			if (Directory.Exists(Path.Combine(d.FullName, "Assets")))
				return Path.Combine(d.FullName, "Assets");
		}
		return null;
	}
}
