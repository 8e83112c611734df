namespace Ralvenor.VoyagerLibrary.Data.Properties
{
	using System.Globalization;
	using System.Resources;

	/// <summary>
	/// A strongly-typed resource class, for looking up localized strings.
	/// </summary>
	internal class Resources
	{
		private static ResourceManager resourceMan;

		internal Resources()
		{
		}

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new ResourceManager("Ralvenor.VoyagerLibrary.Data.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		internal static CultureInfo Culture { get; set; }

		/// <summary>
		/// Looks up a localized string similar to The parameter is not of the collection's parameter type..
		/// </summary>
		internal static string Str_SelbeRio_Core_Data_AdoNetBaseHelper_01
		{
			get { return ResourceManager.GetString("Str_SelbeRio_Core_Data_AdoNetBaseHelper_01", Culture); }
		}
	}
}
