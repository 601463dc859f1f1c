/*
 * Keeps a string-to-int score table, writes it to the user data folder as one JSON line, and on
 * load adds the saved entries to the in-memory dictionary.
 */
using Godot;

namespace tallera;

public class ScoreManager
{
	public Godot.Collections.Dictionary<string, int> ScoreBoard = new();

	public static string SavePath = "user://scoreboard.save";

	public void SaveScoreBoard()
	{
		using var saveFile = FileAccess.Open(SavePath, FileAccess.ModeFlags.Write);
		saveFile.StoreLine(Json.Stringify(ScoreBoard)); 
	}
	public void LoadScoreBoard()
	{
		if (!FileAccess.FileExists(SavePath))
			return;

		using var saveFile = FileAccess.Open(SavePath, FileAccess.ModeFlags.Read);
		var json = new Json();
		var error = json.Parse(saveFile.GetAsText());
		// A missing or unparsable file leaves ScoreBoard as it was instead of throwing.
		if (error != Error.Ok)
		{
			return;
		}

		foreach (var kv in json.Data.AsGodotDictionary())
		{
			ScoreBoard.Add(kv.Key.AsString(), kv.Value.AsInt32());
		}
	}

}
