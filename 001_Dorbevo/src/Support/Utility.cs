using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Platform.Storage;

/// <summary>
/// The file and folder pickers of the platform, each opened over a window. Each gives the local path
/// chosen, or "" when the picker was cancelled or gave no local path.
/// </summary>
internal static class Utility
{
	public static async Task<string> GetSaveFile(string title, List<FilePickerFileType> fileTypes, string defaultExtension, string startFolder, string suggestedFileName, Window owner)
	{
		var file = await owner.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
		{
			Title = title,
			FileTypeChoices = fileTypes,
			DefaultExtension = defaultExtension,
			SuggestedFileName = suggestedFileName,
			SuggestedStartLocation = await StartLocation(owner, startFolder),
			ShowOverwritePrompt = false
		});
		return file?.TryGetLocalPath() ?? "";
	}

	public static async Task<string> GetOpenFile(string title, List<FilePickerFileType> fileTypes, string startFolder, Window owner)
	{
		var files = await owner.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
		{
			Title = title,
			FileTypeFilter = fileTypes,
			AllowMultiple = false,
			SuggestedStartLocation = await StartLocation(owner, startFolder)
		});
		return files.Count > 0 ? files[0].TryGetLocalPath() ?? "" : "";
	}

	public static async Task<string> GetFolderPath(string title, string startFolder, Window owner)
	{
		var folders = await owner.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
		{
			Title = title,
			AllowMultiple = false,
			SuggestedStartLocation = await StartLocation(owner, startFolder)
		});
		return folders.Count > 0 ? folders[0].TryGetLocalPath() ?? "" : "";
	}

	/// <summary>
	/// The folder a picker starts in; none when it is not given or no longer exists.
	/// </summary>
	private static async Task<IStorageFolder> StartLocation(Window owner, string startFolder)
	{
		if (string.IsNullOrEmpty(startFolder) || !Directory.Exists(startFolder))
			return null;
		return await owner.StorageProvider.TryGetFolderFromPathAsync(startFolder);
	}
}
