namespace AvaloniaMVVM.ViewModels;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

/// <summary>
/// The conversion messages left in converted files: each comment the converter wrote with a
/// note, warning or task label, with its file and line number.
/// </summary>
public class MessagesViewModel : ViewModelBase
{
	public ObservableCollection<RemainingMessage> Messages { get; } = new ObservableCollection<RemainingMessage>();

	public MessagesViewModel(List<string> files, out bool noMessagesFound) : base()
	{
		string[] labels = { Options.ConverterOptions.NoteMessage, Options.ConverterOptions.WarningMessage, Options.ConverterOptions.TaskMessage };
		foreach (string file in files)
		{
			if (!File.Exists(file))
				continue;

			FileUtility.ReadTextFromPath(file, out string text);
			string[] lines = text.Replace("\r\n", "\n").Split('\n');
			for (int index = 0; index < lines.Length; index++)
			{
				// A message may follow code on its line ("{ //NOTE: ...").
				foreach (string label in labels)
				{
					int start = label.Length > 0 ? lines[index].IndexOf(CommentHelper.CommentHeaderStart + label) : -1;
					if (start > -1)
					{
						Messages.Add(new RemainingMessage(file, index + 1, lines[index].Substring(start + CommentHelper.CommentHeaderStart.Length).Trim()));
						break;
					}
				}
			}
		}

		noMessagesFound = Messages.Count == 0;
	}
}

public class RemainingMessage
{
	public string FileName { get; }
	public int Line { get; }
	public string Message { get; }

	public RemainingMessage(string fileName, int line, string message)
	{
		FileName = fileName;
		Line = line;
		Message = message;
	}
}
