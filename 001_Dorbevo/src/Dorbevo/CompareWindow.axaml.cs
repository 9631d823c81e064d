using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;

namespace Dorbevo
{
	/// <summary>
	/// Shows original code beside the code converted from it. For a folder conversion, each source
	/// file is listed and paired with the output files of the same relative path and name (the
	/// header, the .cpp file or the module file).
	/// </summary>
	internal partial class CompareWindow : Window
	{
		private sealed class ComparedFile
		{
			public string SourcePath;
			public List<string> TargetPaths;
			public string Text;
			public override string ToString() => Text;
		}

		public CompareWindow()
		{
			InitializeComponent();
		}

		private CompareWindow(string source, string target) : this()
		{
			Title = "Compare - " + source;
			lblSource.Content = "Original: " + source;
			lblTarget.Content = "Converted: " + target;

			var files = FindComparedFiles(source, target);
			lstFiles.ItemsSource = files;
			int unmatched = files.Count(file => file.TargetPaths.Count == 0);
			lblSummary.Content = files.Count + (files.Count == 1 ? " source file" : " source files")
				+ (unmatched > 0 ? ", " + unmatched + " without converted output" : "");
			if (files.Count > 0)
				lstFiles.SelectedIndex = 0;
			// A single file needs no list.
			if (files.Count == 1 && File.Exists(source))
				lstFiles.IsVisible = false;
		}

		/// <summary>
		/// Opens the comparison of a source file or folder with its converted output.
		/// </summary>
		public static async Task CompareSourceTarget(string source, string target)
		{
			source = (source ?? "").Trim();
			target = (target ?? "").Trim();
			if (!File.Exists(source) && !Directory.Exists(source))
			{
				await Notification.ShowMessage("The path " + source + " was not found.");
				return;
			}
			if (!File.Exists(target) && !Directory.Exists(target))
			{
				await Notification.ShowMessage("The path " + target + " was not found.");
				return;
			}

			var window = new CompareWindow(source, target);
			if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop && desktop.MainWindow != null)
				await window.ShowDialog(desktop.MainWindow);
			else
				window.Show();
		}

		/// <summary>
		/// Each source file paired with its converted files. A source folder is searched for files of
		/// the source language; a target file is taken as the output of a source file.
		/// </summary>
		private static List<ComparedFile> FindComparedFiles(string source, string target)
		{
			var result = new List<ComparedFile>();
			if (File.Exists(source))
			{
				var targets = File.Exists(target)
					? new List<string> { target }
					: OutputFilesFor(Path.GetFileNameWithoutExtension(source), target);
				result.Add(new ComparedFile { SourcePath = source, TargetPaths = targets, Text = Path.GetFileName(source) });
				return result;
			}

			var sourceFiles = Directory.GetFiles(source, "*" + LanguageSettings.SourceFileExtension, SearchOption.AllDirectories)
				.OrderBy(path => path, StringComparer.OrdinalIgnoreCase);
			foreach (string sourceFile in sourceFiles)
			{
				string relativePath = Path.GetRelativePath(source, sourceFile);
				string relativeFolder = Path.GetDirectoryName(relativePath) ?? "";
				var targets = Directory.Exists(target)
					? OutputFilesFor(Path.GetFileNameWithoutExtension(sourceFile), Path.Combine(target, relativeFolder))
					: new List<string>();
				result.Add(new ComparedFile { SourcePath = sourceFile, TargetPaths = targets, Text = relativePath });
			}
			return result;
		}

		/// <summary>
		/// The files in the folder named like the source file, whatever their extension, header first.
		/// </summary>
		private static List<string> OutputFilesFor(string baseName, string folder)
		{
			if (!Directory.Exists(folder))
				return new List<string>();
			return Directory.GetFiles(folder, baseName + ".*")
				.Where(path => string.Equals(Path.GetFileNameWithoutExtension(path), baseName, StringComparison.OrdinalIgnoreCase))
				.OrderBy(path => string.Equals(Path.GetExtension(path), ".h", StringComparison.OrdinalIgnoreCase) ? 0 : 1)
				.ThenBy(path => path, StringComparer.OrdinalIgnoreCase)
				.ToList();
		}

		private void lstFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (lstFiles.SelectedItem is not ComparedFile file)
				return;

			txtSource.Text = ReadText(file.SourcePath);
			if (file.TargetPaths.Count == 0)
				txtTarget.Text = "(no converted file was found for " + Path.GetFileName(file.SourcePath) + ")";
			else if (file.TargetPaths.Count == 1)
				txtTarget.Text = ReadText(file.TargetPaths[0]);
			else
				txtTarget.Text = string.Join("\n\n", file.TargetPaths.Select(path =>
					"//------------------------------ " + Path.GetFileName(path) + " ------------------------------\n" + ReadText(path)));
		}

		private static string ReadText(string path)
		{
			try
			{
				// The byte order mark decides the encoding; without one the file is read as UTF-8.
				return File.ReadAllText(path).Replace("\r\n", "\n");
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				return "(" + path + " could not be read: " + ex.Message + ")";
			}
		}

		private void cmdClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		// OutputFileComparer's name for the same comparison (folder conversion link).
		public static Task CompareFilesInSourceAndOutput(string sourceFolder, string targetFolder) => CompareSourceTarget(sourceFolder, targetFolder);
	}
}
