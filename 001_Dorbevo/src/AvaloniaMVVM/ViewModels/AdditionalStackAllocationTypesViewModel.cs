/*
 * Shows a copy of the converter options' forced stack allocation list in a grid, and can swap that
 * copy for one sorted by each entry's _type.
 */
namespace AvaloniaMVVM.ViewModels;

using System.Collections.Generic;
using System.Collections.ObjectModel;

public class AdditionalStackAllocationTypesViewModel : ViewModelBase
{
	public ObservableCollection<StackAllocatedClass> _forcedStackAllocationList {get; private set;}

	public AdditionalStackAllocationTypesViewModel() : base()
	{
		this._forcedStackAllocationList = new ObservableCollection<StackAllocatedClass>(ConverterOptions._forcedStackAllocationList);
	}

	/// <summary>
	/// List.Sort is not stable, so entries with equal _type may change their relative order. The
	/// result is stored as a new collection rather than reordering the existing one.
	/// </summary>
	public void SortList()
	{
		List<StackAllocatedClass> list = new List<StackAllocatedClass>(_forcedStackAllocationList);
		list.Sort((x, y) => x._type.CompareTo(y._type));
		this._forcedStackAllocationList = new ObservableCollection<StackAllocatedClass>(list);
	}

	// The grid of winCPlusTargetAdditionalStackAllocationTypes.axaml binds to this name.
	public ObservableCollection<StackAllocatedClass> ForcedStackAllocationList => _forcedStackAllocationList;
}
