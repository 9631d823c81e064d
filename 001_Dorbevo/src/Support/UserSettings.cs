using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

/// <summary>
/// The conversion history: for each folder conversion its source and target folders, when it ran
/// and how many messages it left, newest first, kept between runs in one JSON file in the
/// program's application data folder with the setting for the byte order mark of written files.
/// </summary>
internal static class UserSettings
{
	private const string UserSettingsFileName = "user_settings.json";

	private sealed class StoredSettings
	{
		public List<string[]> History { get; set; } = new List<string[]>();
		public bool Utf8ByteOrderMark { get; set; }
	}

	private static StoredSettings _settings;

	private static string UserSettingsFilePath => Path.Combine(FileUtility.AppDataDirectoryPath, UserSettingsFileName);

	private static StoredSettings Settings
	{
		get
		{
			if (_settings == null)
				Load();
			return _settings;
		}
	}

	/// <summary>
	/// Reads the history; a missing or unreadable file gives an empty one.
	/// </summary>
	public static void Load()
	{
		_settings = new StoredSettings();
		try
		{
			if (File.Exists(UserSettingsFilePath))
				_settings = JsonSerializer.Deserialize<StoredSettings>(File.ReadAllText(UserSettingsFilePath)) ?? new StoredSettings();
		}
		catch (Exception exception) when (exception is IOException || exception is JsonException || exception is UnauthorizedAccessException)
		{
			Logger.Log("user settings not read: " + exception.Message);
		}
		_settings.History.RemoveAll(item => item == null || item.Length != 4);
	}

	public static void SaveUserSettings()
	{
		FileUtility.WriteAllText(UserSettingsFilePath, JsonSerializer.Serialize(Settings, new JsonSerializerOptions { WriteIndented = true }), new System.Text.UTF8Encoding(false));
	}

	/// <summary>
	/// Each entry: source folder, target folder, date converted, messages left.
	/// </summary>
	public static IEnumerable<string[]> HistoryItemList => Settings.History.ToArray();

	/// <summary>
	/// Whether converted files are written with a UTF-8 byte order mark.
	/// </summary>
	public static bool Utf8ByteOrderMark
	{
		get => Settings.Utf8ByteOrderMark;
		set
		{
			Settings.Utf8ByteOrderMark = value;
			SaveUserSettings();
		}
	}

	/// <summary>
	/// Records a finished conversion with the counts of the messages it left; an earlier entry for
	/// the same source folder is replaced.
	/// </summary>
	public static void AddConversionToHistory(string sourceFolder, string targetFolder, int commentaryWarnings, int processingWarnings, int errors)
	{
		string messages = commentaryWarnings + " notes, " + processingWarnings + " warnings, " + errors + " errors";
		AddEntry(sourceFolder, targetFolder, messages);
	}

	/// <summary>
	/// Records a conversion without message counts. The folder conversion records its own entry with
	/// the counts just before; that entry is kept rather than recorded twice.
	/// </summary>
	public static void AddConversionToHistory(string sourceFolder, string targetFolder)
	{
		if (Settings.History.Count > 0 && Settings.History[0][0] == sourceFolder && Settings.History[0][1] == targetFolder)
			return;
		AddEntry(sourceFolder, targetFolder, "");
	}

	private static void AddEntry(string sourceFolder, string targetFolder, string messages)
	{
		Settings.History.RemoveAll(item => item[0] == sourceFolder);
		Settings.History.Insert(0, new[] { sourceFolder, targetFolder, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), messages });
		Save();
	}

	public static void DeleteConversionFromHistory(string sourceFolder)
	{
		Settings.History.RemoveAll(item => item[0] == sourceFolder);
		Save();
	}

	public static void ClearConversionHistory()
	{
		Settings.History.Clear();
		Save();
	}

	private static void Save()
	{
		try
		{
			SaveUserSettings();
		}
		catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
		{
			Logger.Log("user settings not saved: " + exception.Message);
		}
	}
}
