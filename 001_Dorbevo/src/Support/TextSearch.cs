using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Dorbevo;

/// <summary>
/// Finds text in one snippet box. Find opens the find dialog over the window, and each Find Next
/// selects the next match after the caret, going on from the top at the end. The text to find and
/// its options are shared by both boxes, so Find Again repeats the last search in either box.
/// </summary>
internal sealed class TextSearch
{
	private static string _findText = "";
	private static bool _matchCase;
	private static bool _matchWholeWord;

	private readonly TextBox _textBox;
	private readonly Window _owner;

	public TextSearch(TextBox textBox, Window owner)
	{
		_textBox = textBox;
		_owner = owner;
	}

	/// <summary>
	/// Set once a search has been made with a text to find.
	/// </summary>
	public static bool FindAgainEnabled { get; private set; }

	public async Task do_Find(SnippetSide side)
	{
		var dialog = new winFind();
		dialog.Title = side == SnippetSide.OriginalCode ? "Find in Original Code" : "Find in Converted Code";
		string selectedText = _textBox.SelectedText ?? "";
		dialog.FindText = selectedText.Length > 0 && !selectedText.Contains('\n') ? selectedText : _findText;
		dialog.MatchCase = _matchCase;
		dialog.MatchWholeWord = _matchWholeWord;
		dialog.FindNext += (_, _) =>
		{
			Remember(dialog.FindText, dialog.MatchCase, dialog.MatchWholeWord);
			if (!FindNextMatch())
				dialog.Status = "The text was not found.";
		};
		await dialog.ShowDialog(_owner);
		_textBox.Focus();
	}

	public async Task FindAgain()
	{
		if (_findText.Length == 0)
			return;
		if (!FindNextMatch())
			await Notification.ShowMessage(_owner, "The text '" + _findText + "' was not found.");
		_textBox.Focus();
	}

	private static void Remember(string findText, bool matchCase, bool matchWholeWord)
	{
		_findText = findText;
		_matchCase = matchCase;
		_matchWholeWord = matchWholeWord;
		FindAgainEnabled = _findText.Length > 0;
	}

	/// <summary>
	/// Selects the next match after the caret, else the first one from the top; false when the
	/// text holds none.
	/// </summary>
	private bool FindNextMatch()
	{
		string text = _textBox.Text ?? "";
		int start = Math.Max(_textBox.SelectionStart, _textBox.SelectionEnd);
		int index = IndexOfMatch(text, Math.Min(start, text.Length));
		if (index < 0)
			index = IndexOfMatch(text, 0);
		if (index < 0)
			return false;

		_textBox.CaretIndex = index + _findText.Length;
		_textBox.SelectionStart = index;
		_textBox.SelectionEnd = index + _findText.Length;
		return true;
	}

	private static int IndexOfMatch(string text, int startIndex)
	{
		var comparison = _matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
		for (int index = text.IndexOf(_findText, startIndex, comparison); index > -1; index = text.IndexOf(_findText, index + 1, comparison))
		{
			if (!_matchWholeWord || (!IsWordCharacter(text, index - 1) && !IsWordCharacter(text, index + _findText.Length)))
				return index;
			if (index + 1 >= text.Length)
				break;
		}
		return -1;
	}

	private static bool IsWordCharacter(string text, int index) => index >= 0 && index < text.Length && (char.IsLetterOrDigit(text[index]) || text[index] == '_');

	// The same members under the names other callers use.
	public Task DoSearch(SnippetSide side) => do_Find(side);
	public static bool CanFindAgain => FindAgainEnabled;
	public static bool FindAgainAvailable => FindAgainEnabled;
}
