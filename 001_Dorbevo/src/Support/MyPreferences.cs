using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using AvaloniaMVVM.Data;

/// <summary>
/// The user's preferences: start folders of the file pickers, snippet fonts, window layouts, the
/// sort of the history grid and the program's other settings. They are kept per user in one JSON
/// file in the program's application data folder, written at each change. They are not
/// conversion options and never go into an options file.
/// </summary>
internal static class MyPreferences
{
	private const string PreferencesFileName = "preferences.json";
	private const string DefaultFontName = "Consolas, Menlo, DejaVu Sans Mono, monospace";
	private const double DefaultFontSize = 13;

	private static Dictionary<string, string> _values;

	private static string PreferencesFilePath => Path.Combine(FileUtility.AppDataDirectoryPath, PreferencesFileName);

	private static Dictionary<string, string> Values
	{
		get
		{
			if (_values == null)
				Load();
			return _values;
		}
	}

	/// <summary>
	/// Reads the preferences file; a missing or unreadable file leaves every preference at its
	/// default.
	/// </summary>
	public static void Load()
	{
		_values = new Dictionary<string, string>();
		try
		{
			if (File.Exists(PreferencesFilePath))
				_values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(PreferencesFilePath)) ?? new Dictionary<string, string>();
		}
		catch (Exception exception) when (exception is IOException || exception is JsonException || exception is UnauthorizedAccessException)
		{
			Logger.Log("preferences not read: " + exception.Message);
		}
	}

	private static void Save()
	{
		try
		{
			FileUtility.WriteAllText(PreferencesFilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }), new System.Text.UTF8Encoding(false));
		}
		catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
		{
			Logger.Log("preferences not saved: " + exception.Message);
		}
	}

	public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var value) ? value : defaultValue;

	public static void PutString(string key, string value)
	{
		Values[key] = value ?? "";
		Save();
	}

	public static int GetInteger(string key, int defaultValue) => int.TryParse(GetString(key, ""), out int value) ? value : defaultValue;

	public static void PutInteger(string key, int value) => PutString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));

	public static bool GetBoolean(string key, bool defaultValue) => bool.TryParse(GetString(key, ""), out bool value) ? value : defaultValue;

	public static void PutBoolean(string key, bool value) => PutString(key, value ? "true" : "false");

	private static double GetDouble(string key, double defaultValue) => double.TryParse(GetString(key, ""), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value) ? value : defaultValue;

	public static bool FileEncodingPrompted
	{
		get => GetBoolean("file_encoding_prompted", false);
		set => PutBoolean("file_encoding_prompted", value);
	}

	/// <summary>
	/// Set when the user chose not to be reminded of an expired Premium Edition licence at start.
	/// </summary>
	public static bool IgnoreExpiredLicense
	{
		get => GetBoolean("ignore_expired_license", false);
		set => PutBoolean("ignore_expired_license", value);
	}

	/// <summary>
	/// The source folders converted before, most recent first, each with the target folder of its
	/// last conversion.
	/// </summary>
	public static IEnumerable<Folders> FolderList
	{
		get
		{
			var sources = new HashSet<string>(StringComparer.Ordinal);
			foreach (string[] item in UserSettings.HistoryItemList)
			{
				if (sources.Add(item[0]))
					yield return new Folders(item[0], item[1]);
			}
		}
	}

	// The folders the file and folder pickers start in.
	public static string FolderForAppOptions
	{
		get => GetString("folder_for_app_options", "");
		set => PutString("folder_for_app_options", value);
	}

	public static string FolderForConvertedCode
	{
		get => GetString("folder_for_converted_code", "");
		set => PutString("folder_for_converted_code", value);
	}

	public static string FolderForJavaSingleSourceSnippet
	{
		get => GetString("folder_for_java_single_source_snippet", "");
		set => PutString("folder_for_java_single_source_snippet", value);
	}

	public static string FolderForJavaSourceFolder
	{
		get => GetString("folder_for_java_source_folder", "");
		set => PutString("folder_for_java_source_folder", value);
	}

	public static string FolderForProjectOutputFolder
	{
		get => GetString("folder_for_project_output_folder", "");
		set => PutString("folder_for_project_output_folder", value);
	}

	// The fonts of the two snippet boxes.
	public static void GetSnippetSourceFont(out string fontName, out double fontSize)
	{
		fontName = GetString("snippet_source_font_name", DefaultFontName);
		fontSize = GetDouble("snippet_source_font_size", DefaultFontSize);
	}

	public static void GetSnippetOutputFont(out string fontName, out double fontSize)
	{
		fontName = GetString("snippet_output_font_name", DefaultFontName);
		fontSize = GetDouble("snippet_output_font_size", DefaultFontSize);
	}

	public static void SaveSourceFont(string fontName, int fontSize)
	{
		PutString("snippet_source_font_name", fontName);
		PutInteger("snippet_source_font_size", fontSize);
	}

	public static void SaveOutputFont(string fontName, int fontSize)
	{
		PutString("snippet_output_font_name", fontName);
		PutInteger("snippet_output_font_size", fontSize);
	}

	/// <summary>
	/// Remembers a window's state, restore size and place under the window's class name. A
	/// minimized window is remembered in its last other state.
	/// </summary>
	public static void Save(Window window, WindowState windowState, int width, int height)
	{
		string key = "layout_" + window.GetType().Name;
		PutString(key + "_state", windowState == WindowState.Minimized ? nameof(WindowState.Normal) : windowState.ToString());
		if (width > 0 && height > 0)
		{
			PutInteger(key + "_width", width);
			PutInteger(key + "_height", height);
		}
		if (window.WindowState == WindowState.Normal)
		{
			PutInteger(key + "_x", window.Position.X);
			PutInteger(key + "_y", window.Position.Y);
		}
	}

	public static void Save(Window window) => Save(window, window.WindowState, (int)window.Width, (int)window.Height);

	/// <summary>
	/// Gives a window the layout saved for its class; a place that is on no screen now is not used.
	/// </summary>
	public static void Restore(Window window)
	{
		string key = "layout_" + window.GetType().Name;
		int width = GetInteger(key + "_width", 0);
		int height = GetInteger(key + "_height", 0);
		if (width > 0 && height > 0)
		{
			window.Width = width;
			window.Height = height;
		}

		var position = new PixelPoint(GetInteger(key + "_x", int.MinValue), GetInteger(key + "_y", int.MinValue));
		if (position.X != int.MinValue && position.Y != int.MinValue && window.Screens?.ScreenFromPoint(position) != null)
			window.Position = position;

		if (Enum.TryParse(GetString(key + "_state", ""), out WindowState state) && state == WindowState.Maximized)
			window.WindowState = WindowState.Maximized;
	}

	// The column and direction the conversion history is sorted by.
	public static int HistorySortColumnIndex
	{
		get => GetInteger("history_sort_column", 2);
		set => PutInteger("history_sort_column", value);
	}

	public static bool HistorySortReverse
	{
		get => GetBoolean("history_sort_reverse", true);
		set => PutBoolean("history_sort_reverse", value);
	}

	// The same members under the names other callers use.
	public static int ColumnIndex { get => HistorySortColumnIndex; set => HistorySortColumnIndex = value; }
	public static bool Reverse { get => HistorySortReverse; set => HistorySortReverse = value; }
}
