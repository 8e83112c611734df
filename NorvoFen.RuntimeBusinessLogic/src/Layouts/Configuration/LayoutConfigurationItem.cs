using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Configuration
{
	/// <summary>
	/// This class represents an item of a layout's configuration. There are two types of configuration items "real" items and
	/// "link to" items. The latter represents the target item of a "real" item and must be signalized by the "link to" item
	/// with a name, which can (but primarily should <b>not</b>) to be overruled by the "real" item. The name of a "link to" item
	/// has to be empty (since the name then should come from the "real" item), when it is also tagged with "readOnly".
	/// </summary>
	[DebuggerDisplay("Name = {Name}, unique ID = {UniqueID}, hierarchy = {FullHierarchyNamePath}, group = {GroupName}, category = {CategoryName}, type = {Type}")]
	public sealed
		class LayoutConfigurationItem : ICloneable
	{
		#region Fields

		private const char FormulaIndicator = '•';

		private readonly List<Tuple<string, string>> _additionalProperties;
		private readonly List<Tuple<string, string>> _listEntries;
		private List<LayoutConfigurationItemPreviewElement> _previewElements;
		private List<LayoutConfigurationItemPreviewRule> _previewRules;
		private string _editorTypeName;
		private string _formula;
		private Layout _layout;
		private string _linkToUniqueID;
		private string _maxValue;
		private string _minValue;
		private string _name;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the LayoutConfigurationItem object.
		/// </summary>
		public LayoutConfigurationItem(Layout layout, LayoutConfigurationGroup group)
		{
			_additionalProperties = new List<Tuple<string, string>>();
			_listEntries = new List<Tuple<string, string>>();
			_previewRules = new List<LayoutConfigurationItemPreviewRule>();
			_layout = layout;
			Visibility = LayoutElementVisibility.Full;
			Group = group;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the default value of this item.
		/// </summary>
		public object DefaultValue { get; private set; }

		/// <summary>
		/// Gets the group name of this item.
		/// </summary>
		public string GroupName => Group?.Name;

		/// <summary>
		/// Gets the category name of this item.
		/// </summary>
		public string CategoryName => Group?.Category?.Name;

		/// <summary>
		/// Gets the name of the group with order.
		/// </summary>
		public string GroupNameWithOrder => Group?.GroupNameWithOrder;

		/// <summary>
		/// The unique ID of this item.
		/// </summary>
		public string UniqueID { get; private set; }


		/// <summary>
		/// Gets whether this item maybe gets changed.
		/// </summary>
		/// <value>
		/// A value indicating whether this property is readonly.
		/// </value>
		public bool IsReadOnly { get; private set; }

		/// <summary>
		/// Gets a formula to calculate the value of the item.
		/// </summary>
		public string Formula => _formula ?? string.Empty;

		/// <summary>
		/// Gets the minimum value of this item.
		/// </summary>
		public string MinValue => _minValue ?? string.Empty;

		/// <summary>
		/// Gets the maximum value of this item.
		/// </summary>
		public string MaxValue => _maxValue ?? string.Empty;

		/// <summary>
		/// Gets whether this item has a formula.
		/// </summary>
		public bool HasFormula => string.IsNullOrEmpty(_formula) == false;

		/// <summary>
		/// Gets a value indicating whether the configuration item shows up in edit, production and or preview mode.
		/// </summary>
		public LayoutElementVisibility Visibility { get; private set; }

		/// <summary>
		/// Gets whether a space should be rendered after the editor output.
		/// </summary>
		public bool DistanceAfter { get; private set; }

		/// <summary>
		/// Gets the name of the item.
		/// </summary>
		public string Name => _name ?? string.Empty;

		[AllowNull]
		[MaybeNull]
		private string _fullHierarchyNamePath;
		/// <summary>
		/// Gets the full hierarchy path (category, group, item name) of the item.
		/// </summary>
		public string FullHierarchyNamePath
		{
			get
			{
				// The path is cached on first access and not rebuilt when the group changes later,
				// for example in EffectiveItem.
				if (_fullHierarchyNamePath == null)
				{
					_fullHierarchyNamePath = Group?.Category?.Name ?? string.Empty;
					_fullHierarchyNamePath += " » ";
					_fullHierarchyNamePath += Group?.Name ?? string.Empty;
					_fullHierarchyNamePath += " » ";
					_fullHierarchyNamePath += Name ?? string.Empty;
					// Trimming removes the separators left by empty parts, so a missing category
					// yields "Group » Name" rather than "» Group » Name".
					_fullHierarchyNamePath = _fullHierarchyNamePath.Trim(' ', '»');
				}

				return _fullHierarchyNamePath;
			}
		}

		[AllowNull]
		[MaybeNull]
		private string _parentHierarchyNamePath;
		/// <summary>
		/// Gets the parent hierarchy path (category, group) of the item.
		/// </summary>
		public string ParentHierarchyNamePath
		{
			get
			{
				if (_parentHierarchyNamePath == null)
				{
					_parentHierarchyNamePath = Group?.Category?.Name ?? string.Empty;
					_parentHierarchyNamePath += " » ";
					_parentHierarchyNamePath += Group?.Name ?? string.Empty;
					_parentHierarchyNamePath = _parentHierarchyNamePath.Trim(' ', '»');
				}

				return _parentHierarchyNamePath;
			}
		}

		/// <summary>
		/// Gets the logical group of this item.
		/// </summary>
		public string LogicalGroup { get; private set; }

		/// <summary>
		/// Gets the name of the c# type, which is used in the editing application to show a configuration item editor of the correct type.
		/// </summary>
		public string EditorTypeName => _editorTypeName ?? string.Empty;

		/// <summary>
		/// Gets whether the editor of the configuration item has a text field inside. It should be rendered by the wrapping application editor.
		/// </summary>
		public bool EditorHasTextField { get; private set; }

		/// <summary>
		/// Gets all names of the entries in the list behind this configuration item.
		/// </summary>
		public string[] ListEntryNames => _listEntries.Select(entry => entry.Item1).ToArray();


		/// <summary>
		/// Gets all preview elements of the configuration item.
		/// </summary>
		public LayoutConfigurationItemPreviewElement[] PreviewElements => _previewElements?.ToArray();

		/// <summary>
		/// Gets the preview rules.
		/// </summary>
		public LayoutConfigurationItemPreviewRule[] PreviewRules => _previewRules.ToArray();

		/// <summary>
		/// Gets the type of the value of this item.
		/// </summary>
		public Type Type { get; private set; }

		/// <summary>
		/// Gets the type of the editor for this item.
		/// </summary>
		public Type EditorType { get; private set; }

		/// <summary>
		/// Gets whether the value can be empty (null).
		/// </summary>
		public bool CanBeEmpty { get; private set; }

		/// <summary>
		/// Gets the type of the type converter.
		/// </summary>
		public Type TypeConverter { get; private set; }

		/// <summary>
		/// Gets the group of this configuration item.
		/// </summary>
		public LayoutConfigurationGroup Group { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the configuration item has a parent configuration item.
		/// </summary>
		public bool HasParent { get; private set; }

		/// <summary>
		/// Gets the effective configuration item. This is the source config item, if this item is just a link, or, otherwise
		/// the item itself. Additionally, this property should not return real configuration items, but clones.
		/// </summary>
		public LayoutConfigurationItem EffectiveItem
		{
			get
			{
				// A real item is returned as is. A link item yields a clone of its target, or null
				// if the target ID is not found.
				if (string.IsNullOrEmpty(_linkToUniqueID)) return this;

				var targetItem = _layout.Configuration.GetItemByUniqueID(_linkToUniqueID, false);
				if (targetItem != null)
				{
					// The clone keeps the target unchanged while the link's name, preview data,
					// read-only flag and group override it.
					targetItem = (LayoutConfigurationItem)targetItem.Clone();
					if (string.IsNullOrEmpty(_name) == false) targetItem._name = _name;
					if (_previewElements != null && _previewElements.Any()) targetItem._previewElements = _previewElements;
					if (_previewRules != null && _previewRules.Any()) targetItem._previewRules = _previewRules;
					// Read-only and group always come from the link, even when they are false or
					// null.
					targetItem.IsReadOnly = IsReadOnly;
					targetItem.Group = Group;
				}
				return targetItem;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new object that is a copy of this instance.
		/// </returns>
		public object Clone()
		{
			var result = new LayoutConfigurationItem(_layout, Group);
			result.CopyFrom(this);
			return result;
		}

		/// <summary>
		/// Appends the formula indicator to the given name.
		/// </summary>
		/// <param name="name"> The name to be processed. </param>
		/// <returns>
		/// The formula indicator.
		/// </returns>
		public static string AppendFormulaIndicator(string name)
		{
			// For example, "Width" becomes "Width •", and an empty or null name gives just "•".
			if (string.IsNullOrEmpty(name) == false)
				return $"{name} {FormulaIndicator}";
			return FormulaIndicator.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// This method translates a value that is a list entry name to the name's corresponding list entry value. If the given
		/// value is not a list entry name but a list entry value, this method returns the unchanged value. Moreover, if the
		/// configured editor type is not a list, the unchanged value gets returned.
		/// </summary>
		/// <param name="name"> The name to be translated. </param>
		/// <returns> The list entry value of the given name (for lists) or the given name (for non-lists). </returns>
		public object TranslateListEntryFromNameToValue(object name)
		{
			if (name is string && _listEntries.Count > 0)
			{
				var nameString = ConvertHelper.ToString(name);
				foreach (var (entryName, entryValue) in _listEntries)
				{
					// The first matching name wins when names are duplicated. A string with no
					// match is returned unchanged.
					if (string.Compare(nameString, entryName, StringComparison.OrdinalIgnoreCase) == 0)
						return entryValue;
				}
				return name;
			}

			return name;
		}

		/// <summary>
		/// This method translates a value that is a list entry value to the value's corresponding list entry name. If the given
		/// value is not a list entry value but a list entry name, this method returns the unchanged value. Moreover, if the
		/// configured editor type is not a list, the unchanged value gets returned.
		/// </summary>
		/// <param name="value"> The value to be translated. </param>
		/// <returns> The list entry name of the given value (for lists) or the given value (for non-lists). </returns>
		public object TranslateListEntryFromValueToName(object value)
		{
			if (value is string && _listEntries.Count > 0)
			{
				var valueString = ConvertHelper.ToString(value);
				foreach (var (entryName, entryValue) in _listEntries)
				{
					if (valueString.EqualsNoCase(entryValue))
						return entryName;
				}
				return value;
			}

			return value;
		}

		/// <summary>
		/// Gets the additional property by the name of it, which's name equals the given name.
		/// </summary>
		/// <param name="name"> The name of the property to get. </param>
		/// <returns>
		/// The additional property or <see langword="null" />, if no property with the given name exists.
		/// </returns>
		public string GetAdditionalPropertyByName(string name)
		{
			return _additionalProperties.Where(a => a.Item1.EqualsNoCase(name)).Select(a => a.Item2).FirstOrDefault();
		}

		internal void Load(JObject itemNode, string logicalGroup, bool hasParent)
		{
			HasParent = hasParent;
			IsReadOnly = itemNode["readOnly"].ValueLazy(false);
			_name = itemNode["name"].ValueLazy<string>();
			_linkToUniqueID = itemNode["linkToUniqueID"].ValueLazy<string>();
			// A link item gets a fresh GUID-based ID on every load, so its ID is never stable
			// across loads and never collides with the target's ID.
			UniqueID = string.IsNullOrEmpty(_linkToUniqueID) ? itemNode["uniqueID"].ValueLazy<string>() : $"linkTo.{_linkToUniqueID}.{Guid.NewGuid():N}";
			DefaultValue = itemNode["defaultValue"].ValueLazy<string>();
			Visibility = itemNode["visibility"].ValueLazyEnumFromString(Group.Visibility);
			_formula = itemNode["formula"].ValueLazy<string>();
			_minValue = itemNode["minValue"].ValueLazy<string>();
			_maxValue = itemNode["maxValue"].ValueLazy<string>();
			DistanceAfter = itemNode["distanceAfter"].ValueLazy(false);
			CanBeEmpty = itemNode["canBeEmpty"].ValueLazy(false);
			_editorTypeName = itemNode["editorType"].ValueLazy<string>();
			EditorHasTextField = itemNode["editorHasTextField"].ValueLazy(false);

			if (string.IsNullOrEmpty(UniqueID))
			{
				// Without an explicit ID, one is derived from category, group and name.
				// The hash is widened to long, so Math.Abs cannot overflow on int.MinValue.
				var hashCode = Math.Abs((long)$"{(Group == null ? string.Empty : Group.Category.Name)}-{(Group == null ? string.Empty : Group.Name)}-{_name}".GetHashCode());
				UniqueID = hashCode.ToString(CultureInfo.InvariantCulture);
			}

			// Items without a logical group form their own group, keyed by their unique ID.
			LogicalGroup = string.IsNullOrEmpty(logicalGroup) ? UniqueID : logicalGroup;

			_listEntries.Clear();
			if (itemNode["listEntries"] is JArray listEntriesNode)
			{
				foreach (var listEntryNodeUnknown in listEntriesNode)
				{
					// A plain string entry serves as both name and value, for example "Left"
					// becomes ("Left", "Left").
					if (listEntryNodeUnknown is JValue listEntryNode) _listEntries.Add(new Tuple<string, string>(listEntryNode.Value<string>(), listEntryNode.Value<string>()));
					else if (listEntryNodeUnknown is JObject listEntryObjectNode)
					{
						// Only the first property of an entry object is read. An empty object
						// makes First() throw.
						var listEntryProp = listEntryObjectNode.Properties().First();
						_listEntries.Add(new Tuple<string, string>(listEntryProp.Name, listEntryProp.Value.ToObject<string>()));
					}
					else throw new ZpRuntimeBusinessLogicException($"Unbekannter Listen-Element-JSON-Typ „{listEntryNodeUnknown}“.");
				}
			}

			_additionalProperties.Clear();
			// Every scalar property of the node is kept, including the known ones such as "name".
			// Store later skips any key it has already written.
			foreach (var additionalPropNode in itemNode.Children())
			{
				if (additionalPropNode is JProperty additionalPropProp && additionalPropProp.Value.Type != JTokenType.Object &&
					additionalPropProp.Value.Type != JTokenType.Array)
				{
					_additionalProperties.Add(new Tuple<string, string>(additionalPropProp.Name, additionalPropProp.Value.ToObject<string>()));
				}
			}

			_previewElements = null;
			if (itemNode["previewElements"] is JArray previewElementsNode)
			{
				var previewElements = previewElementsNode.ToObject<LayoutConfigurationItemPreviewElement[]>();
				if (previewElements != null)
				{
					_previewElements = new List<LayoutConfigurationItemPreviewElement>();
					_previewElements.AddRange(previewElements);
				}
			}

			_previewRules.Clear();
			if (itemNode["previewRules"] is JArray previewRulesNode)
			{
				var previewRules = previewRulesNode.ToObject<LayoutConfigurationItemPreviewRule[]>();
				if (previewRules != null) _previewRules.AddRange(previewRules);
			}

			// The types must be resolved before the default value is converted, because the
			// conversion switches on the editor type name read above.
			calculateTypes();
			calculateDefaultValueType();
		}

		internal JObject Store()
		{
			var ret = new JObject();

			if (!string.IsNullOrEmpty(_name)) ret.Add(new JProperty("name", _name));

			// A link item stores only its name and target, because everything else comes from the
			// target at runtime.
			if (!string.IsNullOrEmpty(_linkToUniqueID))
			{
				ret.Add(new JProperty("linkToUniqueID", _linkToUniqueID));
				return ret;
			}

			ret.Add(new JProperty("uniqueID", UniqueID));

			ret.Add(new JProperty("editorType", _editorTypeName));
			ret.Add(new JProperty("editorHasTextField", EditorHasTextField));

			// Visibility is written only when it differs from the group's, mirroring the default
			// used by Load.
			if (Visibility != Group.Visibility) ret.Add(new JProperty("visibility", Visibility.ToString()));
			if (DistanceAfter) ret.Add(new JProperty("distanceAfter", DistanceAfter));
			if (CanBeEmpty) ret.Add(new JProperty("canBeEmpty", CanBeEmpty));
			if (IsReadOnly) ret.Add(new JProperty("readOnly", IsReadOnly));

			if (!string.IsNullOrEmpty(_formula)) ret.Add(new JProperty("formula", _formula));
			if (!string.IsNullOrEmpty(_minValue)) ret.Add(new JProperty("minValue", _minValue));
			if (!string.IsNullOrEmpty(_maxValue)) ret.Add(new JProperty("maxValue", _maxValue));

			if (DefaultValue != null) ret.Add(new JProperty("defaultValue", ConvertHelper.ToString(DefaultValue, null, CultureInfo.InvariantCulture)));

			if (_listEntries.Count > 0)
			{
				// If every name matches its value, ignoring case, the short string-array form is
				// written, which Load reads back as identical pairs.
				if (_listEntries.All(e => e.Item1.EqualsNoCase(e.Item2)))
				{
					ret.Add(new JProperty("listEntries", new JArray(_listEntries.Select(e => e.Item1))));
				}
				else
				{
					var arr = new JArray();
					// The tuple is (name, value) as in Load, so the locals here hold name in "key"
					// and value in "value".
					foreach (var (entryValue, entryName) in _listEntries)
					{
						var key = entryValue;
						var value = entryName;

						arr.Add(new JObject(new JProperty(key, NorvoFenJsonHelper.GetRealTypedForJson(value))));
					}

					ret.Add(new JProperty("listEntries", arr));
				}
			}

			foreach (var (key, value) in _additionalProperties)
			{
				// Explicitly written properties take precedence over additional properties with
				// the same key, compared case-insensitively.
				if (!ret.Properties().Any(p => p.Name.EqualsNoCase(key))) ret.Add(new JProperty(key, NorvoFenJsonHelper.GetRealTypedForJson(value)));
			}

			return ret;
		}

		private void calculateDefaultValueType()
		{
			var resultingValue = DefaultValue;

			// The match is case-insensitive. Any other editor type leaves the default as the
			// string that was loaded.
			resultingValue = EditorTypeName.ToLowerInvariant() switch
			{
				"system.boolean" => ConvertHelper.ToBoolean(resultingValue, CultureInfo.InvariantCulture),
				"system.int32" => ConvertHelper.ToInt32(resultingValue, CultureInfo.InvariantCulture),
				"system.double" => ConvertHelper.ToDouble(resultingValue, CultureInfo.InvariantCulture, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent),
				_ => resultingValue
			};

			DefaultValue = resultingValue;
		}



		#region ResolveEditorType event

		/// <summary>
		/// Occurs when the editor type for a layout configuration item should be resolved.
		/// </summary>
		public static event EventHandler<ResolveEditorTypeEventArgs> ResolveEditorType;

		#endregion

		private void calculateTypes()
		{
			var handler = ResolveEditorType;
			// Load cannot finish without a subscriber to ResolveEditorType, so one must be
			// registered before any item is loaded.
			if (handler == null) throw new NullReferenceException("Kein Edit-Type-Resolver.");

			var e = new ResolveEditorTypeEventArgs(this);
			handler(this, e);

			EditorType = e.EditorType;
			Type = e.Type;
			TypeConverter = e.TypeConverter;
		}

		private void CopyFrom(LayoutConfigurationItem source)
		{
			_layout = source._layout;
			Group = source.Group;
			Visibility = source.Visibility;
			DistanceAfter = source.DistanceAfter;
			CanBeEmpty = source.CanBeEmpty;

			_formula = source._formula;
			_minValue = source._minValue;
			_maxValue = source._maxValue;

			UniqueID = source.UniqueID;
			_linkToUniqueID = source._linkToUniqueID;
			IsReadOnly = source.IsReadOnly;
			_name = source._name;
			_editorTypeName = source._editorTypeName;
			EditorHasTextField = source.EditorHasTextField;
			DefaultValue = source.DefaultValue;

			LogicalGroup = source.LogicalGroup;
			Type = source.Type;
			EditorType = source.EditorType;
			TypeConverter = source.TypeConverter;
			HasParent = source.HasParent;
			_listEntries.Clear();
			_listEntries.AddRange(source._listEntries);
			_additionalProperties.Clear();
			_additionalProperties.AddRange(source._additionalProperties);
			// Lists are copied shallowly: the list instances are new, but the preview element and
			// rule objects are shared with the source.
			_previewElements = null;
			if (source._previewElements != null)
			{
				_previewElements = new List<LayoutConfigurationItemPreviewElement>();
				_previewElements.AddRange(source._previewElements);
			}
			_previewRules = new List<LayoutConfigurationItemPreviewRule>();
			if (source._previewRules != null) _previewRules.AddRange(source._previewRules);
		}

		#endregion
	}
}
