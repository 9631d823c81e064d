using System;
using Avalonia;

namespace Dorbevo;

public static class Program
{
    // Nothing that needs the Avalonia platform may run before StartWithClassicDesktopLifetime,
    // since the platform and the synchronization context are set up only there.
    [STAThread]
    public static void Main(string[] args)
    {
        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    /// <summary>
    /// The builder is shared with the designer and with headless tests, which start the same App
    /// on their own platform instead of calling Main.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp()
    {
        return AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .LogToTrace();
    }
}
