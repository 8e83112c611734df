/*
 * Settings provider that behaves exactly like the standard local-file settings provider. Each
 * override only forwards to the base class, so settings are read and written through the usual
 * config files. Any custom behaviour would have to be added inside these overrides.
 */
namespace NorvoFen.DevConverter.Main;
using System.Configuration;
using System.Collections.Specialized;
using System.IO.IsolatedStorage;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;

internal class MyProvider : LocalFileSettingsProvider
{
	public override string ApplicationName { get { return base.ApplicationName; } set { base.ApplicationName = value; } }

	public override string Description { get { return base.Description; } }

	public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties) { return base.GetPropertyValues(context, properties); }

	public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection values) { base.SetPropertyValues(context, values); }

	public override void Initialize(string name, NameValueCollection values) { base.Initialize(name, values); }

	public override string Name { get { return base.Name; } }
}
