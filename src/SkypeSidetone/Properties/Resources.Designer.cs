using System.Drawing;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.ComponentModel;
using System.Resources;
using System.Runtime.CompilerServices;


namespace SkypeSidetone.Properties
{
	//--------------------------------------------------------------------------------------------------
	/// <summary>
	///   A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[DebuggerNonUserCode()]
	[CompilerGenerated()]
	public class Resources
	{
		static ResourceManager resourceMan;

		static CultureInfo resourceCulture;

		internal Resources()
		{
		}

		/// <summary>
		///   Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					var Temp = new ResourceManager("SkypeSidetone.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = Temp;
				}
				return resourceMan;
			}
		}

		/// <summary>
		///   Overrides the current thread's CurrentUICulture property for all
		///   resource lookups using this strongly typed resource class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		public static Icon Mic20
		{
			get
			{
				object Obj = ResourceManager.GetObject("Mic20", resourceCulture);
				return (Icon)Obj;
			}
		}

		public static Icon Mike
		{
			get
			{
				object Obj = ResourceManager.GetObject("Mike", resourceCulture);
				return (Icon)Obj;
			}
		}
	}
}
