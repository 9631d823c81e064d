/*
 * Builds the rows of the conversion history grid. The constructor turns each string array in
 * JavaToCsharpConverter.HistoryItemList into a HistoryItem and exposes them through
 * ConversionHistory.
 */
namespace AvaloniaMVVM.ViewModels;

using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

public class MainWindowHistoryViewModel : ViewModelBase
{
	public ObservableCollection<HistoryItem> _historyItemList { get; }

	/// <summary>
	/// Keeps every HistoryItem member from being trimmed, because the grid reaches its properties
	/// only by binding to their names.
	/// </summary>
	[DynamicDependency(DynamicallyAccessedMemberTypes.All, typeof(HistoryItem))]
	public MainWindowHistoryViewModel() : base()
	{
		this._historyItemList = new ObservableCollection<HistoryItem>();

		foreach (string[] array in JavaToCsharpConverter.HistoryItemList)
		{
			// Each array must hold at least four elements, read in order as source, target, date
			// and messages. A shorter array throws IndexOutOfRangeException.
			HistoryItem historyItem = new HistoryItem(array[0], array[1], array[2], array[3]);
			this._historyItemList.Add(historyItem);
		}
	}

	// The history grid binds to this name (winMain.3.axaml.cs).
	public ObservableCollection<HistoryItem> ConversionHistory => _historyItemList;
}

public class HistoryItem
{
	public string _sourceLocation { get; }
	public string _targetLocation { get; }
	public string _dateConverted { get; }
	public string _originalMessages { get; }

	public HistoryItem(string sourceLocation, string targetLocation, string dateConverted, string originalMessages)
	{
		_sourceLocation = sourceLocation;
		_targetLocation = targetLocation;
		_dateConverted = dateConverted;
		_originalMessages = originalMessages;
	}

	// The history grid's columns bind to these names (winMain.3.axaml.cs).
	public string OriginalSource => _sourceLocation;
	public string ConvertedOutput => _targetLocation;
	public string DateConverted => _dateConverted;
	public string OriginalMessages => _originalMessages;
}
