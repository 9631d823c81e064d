/*
 * An empty base class for the view models, with no state or behaviour.
 */
namespace AvaloniaMVVM.ViewModels;

public class ViewModelBase
{
	public ViewModelBase()
	{
	}
}
