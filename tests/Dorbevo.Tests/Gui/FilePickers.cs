using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Platform.Storage;

namespace Dorbevo.Tests.Gui;

// File pickers cannot run headless: these answer them with a path the test gives.
internal static class FilePickers
{
	// Runs the action with the window's file pickers answering the path; a window keeps the
	// pickers it first asked for. Avalonia's storage provider factory is its hook for a provider
	// of one's own; its registration is not in the reference assemblies, so it is reached by
	// reflection.
	public static void WithPickedFile(string path, Action action)
	{
		RegisterPickers(new PickerFactory(path));
		try
		{
			action();
		}
		finally
		{
			RegisterPickers(new PickerFactory(null));
		}
	}

	private static void RegisterPickers(IStorageProviderFactory factory)
	{
		object locator = typeof(AvaloniaLocator).GetProperty("CurrentMutable", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		object registration = locator.GetType().GetMethod("Bind").MakeGenericMethod(typeof(IStorageProviderFactory)).Invoke(locator, null);
		registration.GetType().GetMethod("ToConstant").MakeGenericMethod(typeof(IStorageProviderFactory)).Invoke(registration, new object[] { factory });
	}

	private sealed class PickerFactory(string path) : IStorageProviderFactory
	{
		public IStorageProvider CreateProvider(TopLevel topLevel) => path == null ? null : Picked<IStorageProvider>(path);
	}

	// Avalonia's storage interfaces may not be implemented in code compiled against it; a proxy
	// made at run time answers for the picker and for the file it gives, of which only the path is
	// read.
	private static T Picked<T>(string path)
	{
		var picked = (T)DispatchProxy.Create(typeof(T), typeof(PickedPath));
		((PickedPath)(object)picked).Path = path;
		return picked;
	}

	public class PickedPath : DispatchProxy
	{
		public string Path;

		protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
		{
			"OpenFilePickerAsync" => Task.FromResult<IReadOnlyList<IStorageFile>>(new[] { Picked<IStorageFile>(Path) }),
			"SaveFilePickerAsync" => Task.FromResult(Picked<IStorageFile>(Path)),
			"TryGetFolderFromPathAsync" => Task.FromResult<IStorageFolder>(null),
			"get_Path" => new Uri(Path),
			"get_Name" => System.IO.Path.GetFileName(Path),
			_ => method.ReturnType == typeof(bool) ? true : null
		};
	}
}
