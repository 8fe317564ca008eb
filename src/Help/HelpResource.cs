namespace Evberen.XO.Utility.Help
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
	internal class HelpResource
	{
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal HelpResource()
		{}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (ReferenceEquals(resourceMan, null))
				{
					ResourceManager manager = new ResourceManager("Evberen.XO.Utility.Help.HelpResource", typeof (HelpResource).Assembly);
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

		internal static string CouldNotHelpCaption
		{
			get { return ResourceManager.GetString("CouldNotHelpCaption", resourceCulture); }
		}

		internal static string CouldNotHelpMessage
		{
			get { return ResourceManager.GetString("CouldNotHelpMessage", resourceCulture); }
		}
	}
}
