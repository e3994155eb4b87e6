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
		{
			// Engine.Reset destroys the prefabs: make them again and point the assets at the new ones.
			if (Prefabs.Get("TalentItem") == null)
			{
				Prefabs.Build();
				Assets.Fill();
			}
			return;
		}
		s_setUp = true;

		string dir = root != null ? Path.Combine(root, "Assets") : FindAssets(AppContext.BaseDirectory) ?? FindAssets(Directory.GetCurrentDirectory());
		if (dir == null || !Directory.Exists(dir))
			throw new DirectoryNotFoundException("No Assets folder found");

		Assets.Create(dir);
		Prefabs.Build();
		Assets.Fill();

		Register("Splash", Scenes.Splash);
		Register("Title", Scenes.Title);
		Register("IntroStory", Scenes.IntroStory);
		Register("Stage1", GameScene.Build);
		Register("OutroStory", Scenes.OutroStory);
		Register("Trailer", Scenes.Trailer);
		Register("HexGridTest", Scenes.HexGridTest);
	}

	// The player's log names each scene as it loads.
	static void Register(string name, Action build)
	{
		Engine.RegisterScene(name, () =>
		{
			Debug.Log("Loading scene \"" + name + "\"");
			build();
		});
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
