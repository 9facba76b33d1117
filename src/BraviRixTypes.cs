/*
 * Supplies the helpers and handles that BraviRix works with. Search helpers scan the bundle's
 * asset names, which have the form "set/.../file.ext". SetID extensions re-tag the manager's
 * current VO or SFX id through the handle a play call returned. Yield instructions let a coroutine
 * wait for the manager's completion events. Each wait object subscribes when constructed and
 * unsubscribes itself on the first firing, so one instance serves one completion.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public static class BraviRixExtensions
{
	public static bool CheckSetExists(this List<string> valueList, string value)
	{
		foreach (var file in valueList)
		{
			var fileSet = file.Substring(0, file.LastIndexOf("/"));

			if (fileSet == value)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Matches on the file name without its extension and returns it with the extension, e.g.
	/// "sfx/ui/click.wav" matches "click" and gives "click.wav". The first match wins, and the
	/// comparison is case-sensitive, so callers pass lower-cased names.
	/// </summary>
	public static string CheckFileExists(this List<string> valueList, string value)
	{
		foreach (var file in valueList)
		{
			var fileName = file.Substring(file.LastIndexOf("/") + 1);
			// For "sfx/ui/click.wav" the slash is at 6 and the dot at 12, so this is Substring(7,
			// 5), which is "click".
			var subFileName = file.Substring(file.LastIndexOf("/") + 1, file.LastIndexOf(".") - 1 - file.LastIndexOf("/"));

			if (subFileName == value)
				return fileName;
		}

		return null;
	}

	public static void SetID(this BraviRixSFXType type, string value)
	{
		// A null handle comes from playing a sound the bundle lacks, so this only logs.
		if(type == null)
		{
			Log("Sound Not Loaded. Could Not SetID: " + value);
			return;
		}
		// Goes through the CurrentSFXID setter, which also re-tags the last played sound so
		// IsSoundIDPlaying finds it under the new id.
		type.braviRix.CurrentSFXID = value;
	}

	public static void SetID(this BraviRixVOType type, string value)
	{
		if (type == null)
		{
			Log("Sound Not Loaded. Could Not SetID: " + value);
			return;
		}
		// Only affects the id passed by the next OnVOComplete, so it must be called before the
		// current VO finishes.
		type.braviRix.CurrentVOID = value;
	}

	static void Log(string value)
	{
		Debug.Log("<color=orange>" + value + "</color>");
	}
}

public class BraviRixSFXType
{
	public BraviRix braviRix;

	public BraviRixSFXType(BraviRix _braviRix)
	{
		braviRix = _braviRix;
	}
}

public class BraviRixVOType
{
	public BraviRix braviRix;

	public BraviRixVOType(BraviRix _braviRix)
	{
		braviRix = _braviRix;
	}
}

public class WaitForBraviRixVOComplete : CustomYieldInstruction
{
	BraviRix sound;
	bool isComplete;

	public WaitForBraviRixVOComplete(BraviRix braviRix)
  {
		sound = braviRix;
		// Completes on the next OnVOComplete after construction, whichever VO raises it; a
		// completion fired earlier is not seen.
		sound.OnVOComplete += HandleComplete;
		isComplete = false;
	}

	public override bool keepWaiting
	{
		get { return !isComplete; }
	}

	void HandleComplete(string id)
	{
		sound.OnVOComplete -= HandleComplete;
		isComplete = true;
	}
}

public class WaitForBraviRixVOChainComplete : CustomYieldInstruction
{
	BraviRix sound;
	bool isComplete;

	public WaitForBraviRixVOChainComplete(BraviRix braviRix)
  {

		sound = braviRix;
		sound.OnVOChainComplete += HandleComplete;
		isComplete = false;
	}

	public override bool keepWaiting
	{
		get { return !isComplete; }
	}

	void HandleComplete(string id)
	{
		sound.OnVOChainComplete -= HandleComplete;
		isComplete = true;
	}
}
