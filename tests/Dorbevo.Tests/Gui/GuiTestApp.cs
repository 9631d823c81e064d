using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;

[assembly: AvaloniaTestApplication(typeof(Dorbevo.Tests.Gui.GuiTestApp))]

namespace Dorbevo.Tests.Gui;

// The desktop program's App on Avalonia's headless platform, and what the window tests share.
internal static class GuiTestApp
{
	private static readonly List<Window> openWindows = new();

	public static AppBuilder BuildAvaloniaApp()
	{
		Window.WindowOpenedEvent.AddClassHandler<Window>((window, _) => openWindows.Add(window));
		Window.WindowClosedEvent.AddClassHandler<Window>((window, _) => openWindows.Remove(window));
		return AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = true });
	}

	public static IReadOnlyList<Window> OpenWindows => openWindows.ToList();

	public static T Open<T>() where T : Window => OpenWindows.OfType<T>().LastOrDefault();

	/// <summary>
	/// Opens the main window as the program does, with its preferences and options in a folder of
	/// its own (read afresh, as at a first start); the first-use licence agreement is accepted through its dialog and the
	/// file-encoding prompt is closed.
	/// </summary>
	public static winMain OpenMainWindow()
	{
		foreach (Window window in OpenWindows)
			window.Close();
		FileUtility.AppDataDirectoryPath = Directory.CreateTempSubdirectory("dorbevo").FullName;
		JavaToCPlusLogic.DorbevoOptions.ClearOptions();
		MyPreferences.Load();
		UserSettings.Load();
		var main = new winMain();
		main.Show();
		Settle();
		if (Open<winEUA>() is winEUA agreement)
			Click(agreement, "cmdAccept");
		foreach (Window dialog in OpenWindows.Where(w => w != main))
			dialog.Close();
		Settle();
		return main;
	}

	public static void Settle()
	{
		for (int i = 0; i < 20; i++)
		{
			Dispatcher.UIThread.RunJobs();
			System.Threading.Thread.Sleep(5);
		}
	}

	public static T Find<T>(Control root, string name) where T : Control => root.GetLogicalDescendants().OfType<T>().First(c => c.Name == name);

	public static void Click(Control root, string buttonName)
	{
		Control control = root.GetLogicalDescendants().OfType<Control>().First(c => c.Name == buttonName);
		control.RaiseEvent(new RoutedEventArgs(control is MenuItem ? MenuItem.ClickEvent : Button.ClickEvent));
		Settle();
	}
}
