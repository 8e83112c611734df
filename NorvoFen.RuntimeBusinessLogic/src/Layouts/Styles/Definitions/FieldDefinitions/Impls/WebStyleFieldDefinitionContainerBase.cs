/*
 * Serves as the abstract base for field definitions that hold other fields; it passes the field
 * type and style straight to the base class and reports IsContainer as true.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;

/// <summary>
/// Base for field definitions that contain other fields.
/// </summary>
public abstract class WebStyleFieldDefinitionContainerBase : WebStyleFieldDefinitionBase
{
	/// <summary>
	/// Protected, so only derived field types can call it; it adds no state of its own.
	/// </summary>
	protected WebStyleFieldDefinitionContainerBase(StyleFieldType fieldType, IArticleStyleLike style)
		: base(fieldType, style)
	{
	}

	/// <summary>
	/// Derived classes inherit true here unless they override it again.
	/// </summary>
	public override bool IsContainer => true;
}
