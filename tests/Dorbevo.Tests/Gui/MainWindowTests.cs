/*
 * Opens the main window through GuiTestApp.OpenMainWindow and checks its free-edition title, that
 * it shows, and that its tab control holds two tabs with the folder converter first.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Xunit;

namespace Dorbevo.Tests.Gui;

public class MainWindowTests
{
	[AvaloniaFact]
	public void MainWindowOpensAsTheFreeEditionWithItsTwoTabs()
	{
		winMain window = GuiTestApp.OpenMainWindow();

		Assert.Equal("Dorbevo (Free Edition)", window.Title);
		TabControl tabs = GuiTestApp.Find<TabControl>(window, "tabMain");
		Assert.Equal(2, tabs.ItemCount);
		Assert.Equal("Folder Converter", ((TabItem)tabs.Items[0]).Header);
		Assert.True(window.IsVisible);
	}
}
