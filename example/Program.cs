// The host program's entry: loads the data, starts in the first scene (or the one named) and runs the frames.
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Host.Setup();
		Engine.LoadScene(args.Length > 0 ? args[0] : "Splash");
		Engine.Run();
	}
}
