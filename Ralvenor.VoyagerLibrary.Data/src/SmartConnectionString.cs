using System;

namespace Ralvenor.VoyagerLibrary.Data
{
	/// <summary>
	/// A connection string together with the name of the ADO.NET provider it is meant for.
	/// </summary>
	[Serializable]
	public class SmartConnectionString
	{
		public SmartConnectionString()
		{
		}

		public SmartConnectionString(string connectionString)
			: this(connectionString, null)
		{
		}

		public SmartConnectionString(SmartConnectionString connectionString)
			: this(connectionString.ConnectionString, connectionString.ProviderName)
		{
		}

		public SmartConnectionString(string connectionString, string providerName)
		{
			ConnectionString = connectionString;
			ProviderName = providerName;
		}

		public string ConnectionString { get; set; }

		public string ProviderName { get; set; }

		public override string ToString()
		{
			return ConnectionString;
		}
	}
}
