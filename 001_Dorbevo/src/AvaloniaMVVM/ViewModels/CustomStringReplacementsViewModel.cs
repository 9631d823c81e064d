/*
 * Wraps a copy of the converter options' user replacement string list in an observable collection
 * for display.
 */
namespace AvaloniaMVVM.ViewModels;

using System.Collections.ObjectModel;

public class CustomStringReplacementsViewModel : ViewModelBase
{
	public ObservableCollection<StringReplacement> _stringReplacementList {get; }

	public CustomStringReplacementsViewModel() : base()
	{
		this._stringReplacementList = new ObservableCollection<StringReplacement>(ConverterOptions._userReplacementStringList);
	}
}
