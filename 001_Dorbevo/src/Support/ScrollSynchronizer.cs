using Avalonia;
using Avalonia.Controls;

/// <summary>
/// Keeps the two snippet boxes at the same vertical place while synchronized scrolling is on.
/// </summary>
internal static class ScrollSynchronizer
{
	/// <summary>
	/// Scrolls the second viewer to the vertical offset of the first, as far as its own text
	/// reaches; its horizontal offset stays. Does nothing while either viewer is not yet found.
	/// True when the second viewer moved: only then does it raise a scroll event of its own.
	/// </summary>
	public static bool SynchronizeVerticalOffset(ScrollViewer source, ScrollViewer target)
	{
		if (source == null || target == null)
			return false;

		double previousOffset = target.Offset.Y;
		double maximum = System.Math.Max(0, target.Extent.Height - target.Viewport.Height);
		target.Offset = new Vector(target.Offset.X, System.Math.Min(source.Offset.Y, maximum));
		return target.Offset.Y != previousOffset;
	}
}
