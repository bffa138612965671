using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: builds the scene, then takes one command a line from standard input and prints
/// what the screen shows after it. The end of the input quits as the Escape key does.
/// </summary>
public static class Program
{
	private const string Usage = "commands: left | right | up | down | tap NAME | wait SECONDS | pause | quit";

	public static void Main()
	{
		GameScene scene = GameScene.Build();
		scene.Run(1);
		Console.Write(scene.Show());
		string line;
		while(!Engine.Quitting && (line = Console.ReadLine()) != null) {
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			float seconds;
			string command = words.Length == 0 ? "" : words[0] + (words.Length > 1 ? " _" : "");
			switch(command) {
			case "left": scene.Swipe(new Vector2(-1, 0)); break;
			case "right": scene.Swipe(new Vector2(1, 0)); break;
			case "up": scene.Swipe(new Vector2(0, 1)); break;
			case "down": scene.Swipe(new Vector2(0, -1)); break;
			case "pause":
				Engine.Broadcast("OnApplicationPause", true);
				scene.Run(1);
				break;
			case "quit": Quit(scene); break;
			case "tap _":
				if(!scene.Tap(words[1]))
					Console.WriteLine("nothing to tap named " + words[1]);
				break;
			case "wait _":
				if(float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds > 0)
					scene.Run(seconds);
				else
					Console.WriteLine(Usage);
				break;
			default:
				Console.WriteLine(Usage);
				continue;
			}
			Console.Write(scene.Show());
		}
		if(!Engine.Quitting)
			Quit(scene);
	}

	/// <summary>The Escape key, so MainGame saves and quits.</summary>
	private static void Quit(GameScene scene)
	{
		Input.PressKey(KeyCode.Escape);
		scene.Run(GameScene.FrameTime);
		Console.WriteLine(Engine.Quitting ? "quit: the game is saved" : "quit: the game did not answer");
	}
}
