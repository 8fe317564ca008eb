namespace Evberen.XO.Utility.ExceptionHandling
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
	internal class EvberenExceptionHandlerResource
	{
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal EvberenExceptionHandlerResource()
		{}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (ReferenceEquals(resourceMan, null))
				{
					ResourceManager manager = new ResourceManager("Evberen.XO.Utility.ExceptionHandling.EvberenExceptionHandlerResource", typeof (EvberenExceptionHandlerResource).Assembly);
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

		internal static string CouldntLoadAssemblies
		{
			get { return ResourceManager.GetString("CouldntLoadAssemblies", resourceCulture); }
		}
	}
}
