using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>
/// The file work of both programs: reading a source file with its encoding, writing converted code
/// with an encoding, listing the source files of a folder and preparing the target folder tree.
/// </summary>
public static class FileUtility
{
	/// <summary>
	/// The folder that holds the options file and the logs. The tests point it at a folder of their own.
	/// </summary>
	public static string AppDataDirectoryPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), AppCore.CurrentProductName);

	public static string LogFolder => AppDataDirectoryPath;

	/// <summary>
	/// The encoding of source files that have no byte order mark; the desktop program's file encoding
	/// choice sets it.
	/// </summary>
	public static Encoding EncodingWithoutByteOrderMark { get; set; } = new UTF8Encoding(false);

	/// <summary>
	/// Reads a file; the encoding is the one its byte order mark gives, else EncodingWithoutByteOrderMark.
	/// </summary>
	public static void _FileToStringAndEncoding(string filePath, out string text, out Encoding encoding)
	{
		using var reader = new StreamReader(filePath, EncodingWithoutByteOrderMark, true);
		text = reader.ReadToEnd();
		encoding = reader.CurrentEncoding;
	}

	public static void _FileToStringAndEncoding(string filePath, out string text) => _FileToStringAndEncoding(filePath, out text, out _);

	public static void ReadTextFromPath(string filePath, out string text) => _FileToStringAndEncoding(filePath, out text, out _);

	/// <summary>
	/// Writes the text, making the file's folder first when it is missing.
	/// </summary>
	public static void WriteAllText(string filePath, string text, Encoding encoding)
	{
		string folder = Path.GetDirectoryName(filePath);
		if (!string.IsNullOrEmpty(folder))
			Directory.CreateDirectory(folder);
		File.WriteAllText(filePath, text, encoding ?? new UTF8Encoding(false));
	}

	public static string GetFileNameWithoutExtension(string filePath) => Path.GetFileNameWithoutExtension(filePath);

	/// <summary>
	/// The name the .cpp file's #include gives its header: the header sits beside the .cpp file.
	/// </summary>
	public static string GetRelativeHeaderFile(string headerFilePath) => Path.GetFileName(headerFilePath);

	public static string GetFolder(string filePath) => Path.GetDirectoryName(filePath) ?? "";

	/// <summary>
	/// Adds every file under the folder, sub-folders included, whose name matches the pattern.
	/// </summary>
	public static void GetFilesMatchingSearchPattern(string folder, string searchPattern, List<string> filePaths)
	{
		filePaths.AddRange(Directory.GetFiles(folder, searchPattern, SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal));
	}

	/// <summary>
	/// A target folder is refused when it is empty, the source folder itself, or inside it.
	/// </summary>
	public static bool IsValidTargetFolder(string targetFolder, string sourceFolder, out string problemMessage)
	{
		problemMessage = "";
		if (targetFolder.Length == 0)
			problemMessage = "Select a target folder for the converted files.";
		else if (IsSameOrInside(targetFolder, sourceFolder))
			problemMessage = "The target folder cannot be the source folder or a folder within it.";
		return problemMessage.Length == 0;
	}

	private static bool IsSameOrInside(string folder, string otherFolder)
	{
		string path = Path.TrimEndingDirectorySeparator(Path.GetFullPath(folder));
		string other = Path.TrimEndingDirectorySeparator(Path.GetFullPath(otherFolder));
		return path == other || path.StartsWith(other + Path.DirectorySeparatorChar, StringComparison.Ordinal);
	}

	/// <summary>
	/// Makes the target folder and each sub-folder of the source folder below it; the folders it made
	/// are added to createdFolders.
	/// </summary>
	public static void PrepareTargetFolders(string sourceFolder, string targetFolder, string sourceRoot, string targetRoot, List<string> createdFolders)
	{
		if (!Directory.Exists(targetFolder))
		{
			Directory.CreateDirectory(targetFolder);
			createdFolders.Add(targetFolder);
		}
		foreach (string subFolder in Directory.GetDirectories(sourceFolder))
		{
			if (IsSameOrInside(subFolder, targetRoot))
				continue;
			PrepareTargetFolders(subFolder, Path.Combine(targetFolder, Path.GetFileName(subFolder)), sourceRoot, targetRoot, createdFolders);
		}
	}

	/// <summary>
	/// Removes the folders that PrepareTargetFolders made and that no converted file went into.
	/// </summary>
	public static void RemoveEmptyCreatedFolders(string targetFolder, List<string> createdFolders)
	{
		foreach (string folder in createdFolders.OrderByDescending(f => f.Length))
		{
			if (folder != targetFolder && Directory.Exists(folder) && !Directory.EnumerateFileSystemEntries(folder).Any())
				Directory.Delete(folder);
		}
	}

	/// <summary>
	/// Copies the files of the source folder that are not source code files into the same place
	/// under the target folder.
	/// </summary>
	public static void CopyNonCodeFiles(string sourceFolder, string targetFolder, List<string> codeFilePaths)
	{
		foreach (string filePath in Directory.GetFiles(sourceFolder, "*", SearchOption.AllDirectories))
		{
			if (codeFilePaths.Contains(filePath) || IsSameOrInside(filePath, targetFolder))
				continue;
			string targetPath = Path.Combine(targetFolder, Path.GetRelativePath(sourceFolder, filePath));
			Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
			File.Copy(filePath, targetPath, true);
		}
	}

	// The same step under the name the desktop program calls it by.
	public static void WriteFileText(string filePath, string text, Encoding encoding) => WriteAllText(filePath, text, encoding);
}
