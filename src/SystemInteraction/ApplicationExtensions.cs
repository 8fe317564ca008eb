/*
 * Helpers for window ownership and the window title. A raw window handle is wrapped as an
 * IWin32Window so it can be passed where Windows Forms expects an owner. The title is built from
 * the application name, the version of the assembly holding this code, and optional app settings.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Windows.Forms;

namespace Evberen.XO.Utility.SystemInteraction
{
	/// <summary>
	/// Contains extensions for the <see cref="Application"/> that are not
	/// provided by the .NET standard library.
	/// </summary>
	public static class ApplicationExtensions
	{
		/// <summary>
		/// Wraps a handle without validating it; a zero handle stays zero.
		/// </summary>
		internal class WindowWrapper : IWin32Window
		{
			private IntPtr hwnd;
			internal WindowWrapper(IntPtr handle) { hwnd = handle; }
			public IntPtr Handle { get { return hwnd; } }
		}
		/// <summary>
		/// Gets this process main window or at least that what we need.
		/// </summary>
		public static IWin32Window MainWindow
		{
			get
			{
				// Process.MainWindowHandle is IntPtr.Zero when the process has no main window, and
				// the wrapper then carries that zero handle.
				IntPtr mainWindow = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
				return GetWindow(mainWindow);
			}
		}
		/// <summary>
		/// create the the wrapper class used by file dialogs so that future calls
		/// to their WindowProc method will be sent to the requested control
		/// </summary>
		/// <param name="handle"></param>
		/// <returns></returns>
		public static IWin32Window GetWindow(IntPtr handle)
		{
			return new WindowWrapper(handle);
		}

		/// <summary>
		/// Gets the application title.
		/// </summary>
		/// <param name="applicationName">The application name.</param>
		/// <returns></returns>
		public static string GetApplicationTitle(string applicationName)
		{
			//Set default
			string titleVersionDigitCount = ConfigurationManager.AppSettings["CountTitleVersionDigits"];
			string titlePostFix = ConfigurationManager.AppSettings["TitlePostFix"];

			// A missing setting means two version parts. A non-numeric value makes int.Parse throw
			// FormatException. A count of 1 or less gives the major number only.
			int count = titleVersionDigitCount != null ? int.Parse(titleVersionDigitCount) : 2;
			string postFix = titlePostFix != null ? titlePostFix : "";

			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			string titleVersion = "V" + version.Major;
			if (count >= 2)
			{
				titleVersion = titleVersion + "." + version.Minor;
			}
			if (count >= 3)
			{
				titleVersion = titleVersion + "." + version.Build;
			}
			if (count >= 4)
			{
				titleVersion = titleVersion + "." + version.Revision;
			}

			return applicationName + " " + titleVersion + " " + postFix;
		}
	}
}
