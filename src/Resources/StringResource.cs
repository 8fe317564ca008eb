namespace JaldeMex.XO.Resources
{
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Globalization;
	using System.Resources;
	using System.Runtime.CompilerServices;

	[CompilerGenerated]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[DebuggerNonUserCode]
	internal class StringResource
	{
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal StringResource()
		{}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (ReferenceEquals(resourceMan, null))
				{
					ResourceManager manager = new ResourceManager("JaldeMex.XO.Resources.StringResource", typeof (StringResource).Assembly);
					resourceMan = manager;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string ConfigurationManager
		{
			get { return ResourceManager.GetString("ConfigurationManager", resourceCulture); }
		}

		internal static string LicenseManager
		{
			get { return ResourceManager.GetString("LicenseManager", resourceCulture); }
		}

		internal static string DownloadATV
		{
			get { return ResourceManager.GetString("DownloadATV", resourceCulture); }
		}

		internal static string DownloadM238
		{
			get { return ResourceManager.GetString("DownloadM238", resourceCulture); }
		}

		internal static string DownloadM238Serial
		{
			get { return ResourceManager.GetString("DownloadM238Serial", resourceCulture); }
		}

		internal static string VijeoDesignerRuntimeInstaller
		{
			get { return ResourceManager.GetString("VijeoDesignerRuntimeInstaller", resourceCulture); }
		}

		internal static string ControllerAssistant
		{
			get { return ResourceManager.GetString("ControllerAssistant", resourceCulture); }
		}

		internal static string Diagnostics
		{
			get { return ResourceManager.GetString("Diagnostics", resourceCulture); }
		}

		internal static string DrivesAssistant
		{
			get { return ResourceManager.GetString("DrivesAssistant", resourceCulture); }
		}
	}
}
