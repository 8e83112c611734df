using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Properties;
using ZetaAsync;
using Ralvenor.EnterpriseLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;

/// <summary>
///     Basis für im WYSIWYG-Editor verwendete Bilder, Dateien und Alben.
/// </summary>
public abstract class WebAsset : WebEntityBase, IOrderPosition, IComparable, IComparable<WebAsset>, IEquatable<WebAsset>, IAttributesStorage, IUniqueID
{
    #region Felder

    private StringStringDictionary _attributes;
    private int _categoryID;
    private DateTime _createDate;
    private string _description;
    private StringStringDictionary _dynamicSettings;

    [SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Wegen Serialisierung")]
    protected int _id;
    private DateTime _modifyDate;
    private string _name;
    private string _objectID;
    private int _orderPosition;
    private string _rawAttributesXml;
    private string _rawDynamicSettingsXml;
    private CommitState _commitState;
    private string _rawValuesXml;
    private string _uiCategoryName;
    private Guid _uniqueID;

    #endregion

    #region Konstruktor

    /// <exception cref="ArgumentException" />
    protected WebAsset(AssetType type, WebProject project)
        : base(project)
    {
        // Both dates start at construction time; Load overwrites them with the stored values.
        _createDate = DateTime.Now;
        _modifyDate = DateTime.Now;
        Type = type;
    }

    #endregion

    #region Öffentliche Methoden

    /// <inheritdoc />
    public CommitState CommitState
    {
        get => _commitState;
        set => _commitState = value;
    }

    /// <inheritdoc />
    public override bool IsEmpty => _id <= 0;

    /// <summary>
    ///     Alle dynamischen Einstellungen, die Daten hinterlegt haben.<para />
    ///     Die Schlüssel sind Klartext in Großbuchstaben.
    /// </summary>
    /// <remarks>
    ///     Die dynamischen Einstellungen sind zusätzliche Informationen, die eine Assertklasse speichen
    ///     kann und von den Usagemodules der jeweiligen Assetklasse verwendet werden, z.B. Bild editiert, Position
    ///     des Editierpunktes.
    /// </remarks>
    /// <value>Wertvorrat</value>
    public StringStringDictionary DynamicSettings
    {
        get
        {
            checkReadRawDynamicSettingsXml();
            // The getter has already replaced a null field with an empty dictionary, so this
            // fallback only matters if that step changes.
            return _dynamicSettings ?? new StringStringDictionary();
        }
    }

    /// <summary>
    ///     Kategorie des Elements
    /// </summary>
    /// <remarks>
    ///     Ist die CategoryID Null, so ist dieser Wert Null.
    /// </remarks>
    public WebAssetCategory Category
    {
        get => WebProject?.AssetManager.GetAssetCategoryByID(_categoryID);
        set
        {
            // An empty category, or no category at all, is stored as 0, so Category returns
            // whatever the manager yields for ID 0.
            _categoryID = value?.IsEmpty == true ? 0 : value?.ID ?? 0;
        }
    }

    /// <summary>
    ///     Id des Elements oder Null, wenn es noch nicht in der Datencontainer gespeichert wurde.
    /// </summary>
    public int ID => _id;

    /// <summary>
    ///     Bezeichnung
    /// </summary>
    public virtual string Name
    {
        get => _name;
        set => _name = value;
    }

    /// <summary>
    ///     Beschreibung
    /// </summary>
    public string Description
    {
        get => _description;
        set => _description = value;
    }

    /// <summary>
    ///     Eindeutige Objekt-Id, um im Rendering auf das Objekt zu referenzieren,<para />
    ///     wenn am WebProject die Einstellung ObjectForRendering
    ///     auf True steht.
    /// </summary>
    /// <remarks>
    ///     Wird ein Bild über ein Fremdanwendung/Skript referenziert, muss diese ID bekannt sein.
    ///     Lt. Ticket #3035 muss (siehe Punkt 2) den Kunden die Möglichkeit gegeben werden, eine eigene ID zu vergeben,
    ///     dies wird über diese Eigenschaft abgebildet.<para />
    ///     Die ID muss während des gesamten Programmlaufs eindeutig sein!<para />
    /// </remarks>
    public string ObjectID
    {
        get => _objectID;
        set => _objectID = value;
    }

    /// <summary>
    ///     Kategorie
    /// </summary>
    public int CategoryID
    {
        get => _categoryID;
        set => _categoryID = value;
    }

    /// <summary>
    ///     Typ dieses Assets
    /// </summary>
    public AssetType Type { get; private set; }

    /// <summary>
    ///     Name der Kategorie, falls CategoryID &lt;&gt; 0
    /// </summary>
    [SuppressMessage("Style", "IDE0046:In bedingten Ausdruck konvertieren", Justification = "Eindeutiger")]
    public string CategoryName
    {
        get
        {
            string cn;
            // A CategoryName column in the loaded row, for example from a join, is used in
            // preference to looking up the category through the project.
            if (RawRow != null && RawRow.Table.Columns.Contains("CategoryName"))
            {
                DBHelper.ReadField(out cn, RawRow["CategoryName"]);
            }
            else
            {
                var category = Category;
                cn = category == null ? string.Empty : category.UINameIntelligent;
            }
            // An empty or missing category name falls back to the standard category name, so this
            // never returns an empty string.
            return !string.IsNullOrEmpty(cn) ? cn : WebStyleManager.StandardCategoryName;
        }
    }

    /// <summary>
    ///     Der Name der Kategorie (im Gegensatz zu <see cref="UICategoryName" />).
    /// </summary>
    public string CategoryNonUIName
    {
        get
        {
            var category = Category;
            var categoryName = category == null ? string.Empty : category.Name;
            return !string.IsNullOrEmpty(categoryName) ? categoryName : WebStyleManager.StandardCategoryName;
        }
    }

    /// <summary>
    ///     Name der Kategorie für die UI
    /// </summary>
    public string UICategoryName
    {
        get => !string.IsNullOrEmpty(_uiCategoryName) ? _uiCategoryName : WebAssetManager.DefaultUICategoryName;
        set => _uiCategoryName = value;
    }

    /// <summary>
    ///     Alle Attribute, die Daten hinterlegt haben
    /// </summary>
    /// <remarks>
    ///     Attribute sind mit <see cref="DynamicSettings" /> vergleichbar.<para />
    ///     Auf diese können auch Scripts/Remote-Hosted-Skripte zugreifen - das unterscheidet sie
    ///     von dynamicSettings.<para />
    ///     Das Hauptanwendungsziel ist aber Scripting.
    /// </remarks>
    public StringStringDictionary Attributes
    {
        get
        {
            // The raw XML is parsed on first access and then dropped, so later reads return the
            // same dictionary instance.
            CheckReadRawAttributesXml();
            return _attributes;
        }
    }

    /// <summary>
    ///     Vergleicht dieses Objekt mit einem anderen Objekt.
    /// </summary>
    /// <param name="obj">Objekt, für das gefragt wird, wie es sich im Verhältnis zu diesem Objekt verhält.</param>
    /// <returns>-1, wenn obj null ist. Ansonsten ein kleinerer Wert, wenn OrderPosition kleiner ist, ein größerer,<para />
    ///  wenn OrderPosition größer ist oder der Name (ordinal) kleiner bzw. größer ist. </returns>
    /// <exception cref="ZpRuntimeBusinessLogicException">
    ///     Wird geworfen, wenn beide WebAssets die gleiche OrderPosition haben.
    /// </exception>
    public int CompareTo(object obj) => CompareTo(obj as WebAsset);

    /// <summary>
    ///     Vergleicht dieses Objekt mit einem anderen Objekt.
    /// </summary>
    /// <param name="other">Anderes Website-Seitenobjekt</param>
    /// <returns>-1, wenn obj null ist. Ansonsten ein kleinerer Wert, wenn OrderPosition kleiner ist, ein größerer,<para />
    /// wenn OrderPosition größer ist oder der Name (ordinal) kleiner bzw. größer ist. </returns>
    /// <exception cref="ZpRuntimeBusinessLogicException">
    ///     Wird geworfen, wenn beide WebAssets die gleiche OrderPosition haben.
    /// </exception>
    public int CompareTo(WebAsset other)
    {
        if (other == null)
        {
            return -1;
        }
        // Comparing an asset with itself returns 0, so Equals(this) is true.
        if (ReferenceEquals(this, other))
        {
            return 0;
        }
        // Two distinct assets with the same order position throw instead of returning 0.
        if (_orderPosition.CompareTo(other._orderPosition) == 0)
        {
            throw new ZpRuntimeBusinessLogicException($"Both web assets (ID {_id} and {other._id}, name „{_name}“ and „{other._name}“) " +
                        $"have the same order position ({_orderPosition}). This should never be possible.");
        }
        // ret cannot be 0 here because of the check above, so the name and ID tie-breakers below
        // are never reached.
        int ret = _orderPosition.CompareTo(other._orderPosition);
        if (ret == 0)
        {
            ret = string.CompareOrdinal(_name, other._name);
        }
        if (ret == 0)
        {
            ret = _id.CompareTo(other._id);
        }
        return ret;
    }

    /// <summary>
    ///     Besagt, ob zwei IResources den selben Hash haben, also gleich sind.
    /// </summary>
    /// <param name="other">Anderes WebAsset</param>
    /// <returns>Sind beide Gleich</returns>
    public bool Equals(WebAsset other) => CompareTo(other) == 0;

    /// <summary>
    ///     Die Position dieses Bildes innerhalb der Bilder eines WebProjektes.
    /// </summary>
    public int OrderPosition
    {
        get => _orderPosition;
        set => _orderPosition = value;
    }

    /// <inheritdoc />
    public void StoreOrderPosition(OrderPositionStoreInformation information)
    {
        OrderPositionHelper.SafeStoreOrderPosition(information, storeOrderPosition);
    }

    /// <summary>
    ///     Die über alle Computer eindeutige ID
    /// </summary>
    public Guid UniqueID => _uniqueID;

    public override void Store(StoreInformation storeInformation)
    {
        // Storing is skipped without an error when there is no project or the project is not
        // writable.
        if (WebProject?.ReadOnlyMode == ReadOnlyMode.Writable)
        {
            doStore(storeInformation);
        }
    }

    private void doStore(StoreInformation storeInformation)
    {
        // A null storeInformation is treated as a request to check dependencies, both before and
        // after storing.
        if (storeInformation == null || storeInformation.MustCheckDependencies)
        {
            WebProject ?.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore, storeInformation);
        }
        base.Store(storeInformation);
        {
            using var updater = WebProject ?.DataQuerier?.CreateUpdater();
            updater?.Open(new DataCacheInformation("Asset"),
                          $"SELECT * FROM [Asset] WHERE [ID]={_id}");
            var row = updater?.CheckGetOrAddNewRow();
            Store(row, storeInformation);
            // The ref parameter lets the updater write back the ID given to a newly inserted row.
            updater?.Update(ref _id, "Asset");
        }
        if (storeInformation == null || storeInformation.MustCheckDependencies)
        {
            WebProject ?.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore, storeInformation);
        }
    }

    public override string ToString() => string.Format(Resources.SR_WebAssetToString, Type, _objectID, _id);

    public override void Load(DataRow row)
    {
        base.Load(row);
        // The unique ID is read through ref, so it seems to keep its old value when the row holds
        // none; the other fields are read through out.
        DBHelper.ReadField(out _uniqueID, row?["UniqueID"]);
        DBHelper.ReadField(out _id, row?["ID"]);
        DBHelper.ReadField(out _name, row?["Name"]);
        DBHelper.ReadField( out _createDate, row?["DateCreated"]);
        DBHelper.ReadField(out _modifyDate, row?["DateModified"]);
        DBHelper.ReadField(out _description, row?["Description"]);
        DBHelper.ReadField(out _objectID, row?["ObjectID"]);
        DBHelper.ReadField(out _uiCategoryName, row?["UICategoryName"]);

        DBHelper.ReadField(out _categoryID, row?["CategoryID"]);
        DBHelper.ReadField(out _orderPosition, row?["OrderPosition"]);
        int typeInt = 0;
        DBHelper.ReadField(out typeInt, row?["Type"]);
        Type = (AssetType)typeInt;
        // The XML columns are kept raw and only parsed on first access, which keeps loading many
        // assets cheap.
        DBHelper.ReadField(out _rawValuesXml, row?["Settings"]);
        DBHelper.ReadField(out _rawDynamicSettingsXml, row?["DynamicSettings"]);
        DBHelper.ReadField(out _rawAttributesXml, row?["Attributes"]);
    }

    /// <exception cref="ArgumentNullException" />
    protected override void Store(DataRow row, StoreInformation storeInformation)
    {
        if (row == null)
        {
            throw new ArgumentNullException(nameof(row));
        }
        base.Store(row, storeInformation);
        // An empty object ID is replaced with a new GUID at store time; ResetObjectID depends on
        // this.
        if (string.IsNullOrEmpty(_objectID))
        {
            _objectID = Guid.NewGuid().ToString();
        }
        // The unique ID is assigned once, on the first store, and keeps the same value afterwards.
        if (_uniqueID == Guid.Empty)
        {
            _uniqueID = Guid.NewGuid();
        }
        row["UniqueID"] = DBHelper.WriteField(_uniqueID);
        // A new store ID is written on every save, so each save can be told apart from the one
        // before.
        row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
        row["Description"] = DBHelper.WriteField(_description);
        row["Settings"] = DBHelper.WriteField(StoreValues());
        // If the dynamic settings were never read, _dynamicSettings may still be null here;
        // StoreValues runs first on the line above and parses the raw XML.
        row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(_dynamicSettings));
        row["Name"] = DBHelper.WriteField(_name);
        row["DateCreated"] = DBHelper.WriteField(_createDate);
        row["DateModified"] = DBHelper.WriteField(_modifyDate);
        row["ObjectID"] = DBHelper.WriteField(_objectID);
        row["UICategoryName"] = DBHelper.WriteField(_uiCategoryName);
        row["CategoryID"] = DBHelper.WriteField(_categoryID);
        row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
        row["Type"] = DBHelper.WriteField((int)Type);
        row["Attributes"] = DBHelper.WriteField(StoreDynamicSettings(_attributes));
        if (WebProject != null)
        {
            // Any stored change marks the project build as modified.
            WebProject.BuildStateModified = true;
        }
    }

    /// <summary>
    /// Like Store, deleting does nothing when the project is missing or read-only; the base
    /// deletion runs before the row is removed.
    /// </summary>
    public override void Delete(StoreInformation storeInformation)
    {
        if (WebProject?.ReadOnlyMode == ReadOnlyMode.Writable)
        {
            base.Delete(storeInformation);
            WebProject?.DataQuerier?.ExecuteNonQuery(
                @"DELETE FROM [Asset] 
                    WHERE [ID]=@ID",
                WebProject?.DataQuerier.CreateParameterCollection(WebProject?.DataQuerier.CreateParameter("@ID", ID)),
                new DataCacheInformation("Asset"));
        }
    }

    /// <exception cref="ZpRuntimeBusinessLogicException" />
    /// <exception cref="ValidationException" />
    /// <exception cref="ArgumentNullException" />
    /// <exception cref="ObjectDisposedException" />
    /// <exception cref="InvalidCastException" />
    /// <exception cref="ArgumentException" />
    /// <exception cref="FormatException" />
    /// <exception cref="OverflowException">Die Anzahl der gesammelten Fehler überschreitet int.MaxValue.</exception>
    public override bool Validate(bool throwOnInvalid = true)
    {
        if (!base.Validate(throwOnInvalid))
        {
            return false;
        }
        // The asset's own ID is passed so that its own object ID does not count as a collision.
        if (WebProject?.AssetManager.IsAssetObjectIDInUse(_objectID, _id) == true)
        {
            if (throwOnInvalid)
            {
                throw new ValidationException(Resources.ObjectIDInUse, null);
            }
            return false;
        }
        return true;
    }

    /// <summary>
    ///     Setzt die Objekt-ID auf die Standardobjekt-ID.
    ///     Diese wird beim nächsten Speichern in der Datencontainer generiert.<para />
    ///     Achtung: Die bisher verwendete ID darf aber nicht mehr verwendet werden,
    ///     da dies zu unerwarteten Fehlern führen kann!
    /// </summary>
    public void ResetObjectID()
    {
        // The empty value makes Store generate a new GUID on the next save.
        _objectID = string.Empty;
    }

    /// <summary>
    ///     Gibt einen lesbaren Namen mit Typpräfix zurück.
    /// </summary>
    public string GetUserReadableName() => GetUserReadableName(true);

    /// <summary>
    /// The empty-category branch is only reached if StandardCategoryName is itself empty, because
    /// CategoryName never returns an empty string otherwise.
    /// </summary>
    private string GetUserReadableName(bool withTypePrefix)
    {
        string category = CategoryName;
        if (string.IsNullOrEmpty(category))
        {
            return !withTypePrefix
                ? Name ?? ""
                : StringHelper.GetEnumDescription(Type, true) + " „" + Name + "“";
        }
        return withTypePrefix
            ? string.Format(Resources.SR_WebAsset_GetUserReadableName_Album,
                                StringHelper.GetEnumDescription(Type, true),
                                Name, category)
            : string.Format(Resources.SR_WebAsset_GetUserReadableName_Album2, Name, category);
    }

    /// <summary>
    ///     Gibt die zur Anzeige in der Gui passende Beschreibung zurück.
    /// </summary>
    /// <param name="pf">Der zum Erzeugen von Ressourcenpfaden verwendne Sprachpfad.</param>
    /// <returns>Die Beschreibung</returns>
    public virtual string GetDynamicDescription(WebProjectFolder pf) => Description;

    /// <exception cref="ArgumentException" />
    /// <exception cref="ArgumentNullException" />
    /// <exception cref="ObjectDisposedException" />
    /// <exception cref="FormatException" />
    /// <exception cref="NotSupportedException" />
    /// <exception cref="KeyNotFoundException" />
    /// <exception cref="OverflowException" />
    /// <exception cref="PathTooLongException" />
    /// <exception cref="UnauthorizedAccessException" />
    /// <exception cref="ValidationException" />
    /// <exception cref="ZpRuntimeBusinessLogicException" />
    /// <exception cref="InvalidCastException" />
    /// <exception cref="TypeArgumentException" />
    /// <exception cref="InvalidOperationException" />
    /// <exception cref="OverflowException" />
    /// <exception cref="IndexOutOfRangeException" />
    /// <exception cref="WrongEnumTypeException" />
    /// <exception cref="WrongGenericTypeArgumentException" />
    /// <exception cref="ShouldNotHappenException" />
    /// <exception cref="ConfigurationException" />
    public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
    {
        base.CopyFrom(source, storeInformation);
        // Copying an asset onto itself leaves the fields alone; only the base copy runs.
        if (this != source)
        {
            if (source is WebAsset wa)
            {
                _commitState = wa._commitState;
                // The ID and unique ID are copied as well, so the copy refers to the same database
                // row until ResetID is called.
                _id = wa._id;
                _uniqueID = wa._uniqueID;
                _name = wa._name;
                _createDate = wa._createDate;
                _description = wa._description;
                _objectID = wa._objectID;
                _uiCategoryName = wa._uiCategoryName;
                _categoryID = wa._categoryID;
                _orderPosition = wa._orderPosition;
                Type = wa.Type;
                // The dictionaries are copied into new instances, so later changes to one asset's
                // settings do not show in the other.
                _dynamicSettings = wa._dynamicSettings == null
                    ? null
                    : new StringStringDictionary(wa._dynamicSettings);
                _attributes = wa._attributes == null ? null : new StringStringDictionary(wa._attributes);
                _rawValuesXml = wa._rawValuesXml;
                _rawDynamicSettingsXml = wa._rawDynamicSettingsXml;
                _rawAttributesXml = wa._rawAttributesXml;
            }
        }
    }

    /// <exception cref="ZpRuntimeBusinessLogicException">-</exception>
    /// <exception cref="ArgumentException">-</exception>
    /// <exception cref="ArgumentOutOfRangeException">-</exception>
    /// <exception cref="FormatException">-</exception>
    /// <exception cref="KeyNotFoundException">-</exception>
    /// <exception cref="NotSupportedException">-</exception>
    /// <exception cref="NullReferenceException">-</exception>
    /// <exception cref="OverflowException">-</exception>
    /// <exception cref="PathTooLongException">-</exception>
    /// <exception cref="ValidationException">-</exception>
    protected void CheckReadRawValuesXml()
    {
        if (!string.IsNullOrEmpty(_rawValuesXml))
        {
            LoadValues(_rawValuesXml);
            // The raw XML is cleared after parsing so that the values are not loaded again over
            // later edits.
            _rawValuesXml = null;
        }
    }

    /// <exception cref="ArgumentException" />
    /// <exception cref="FormatException" />
    /// <exception cref="NotSupportedException" />
    /// <exception cref="OverflowException" />
    /// <exception cref="ValidationException" />
    private void checkReadRawDynamicSettingsXml()
    {
        if (!string.IsNullOrEmpty(_rawDynamicSettingsXml))
        {
            _dynamicSettings = LoadDynamicSettings(_rawDynamicSettingsXml, null);
            _rawDynamicSettingsXml = null;
        }
        _dynamicSettings ??= new StringStringDictionary();
    }

    /// <exception cref="ArgumentException" />
    /// <exception cref="FormatException" />
    /// <exception cref="NotSupportedException" />
    /// <exception cref="OverflowException" />
    /// <exception cref="ValidationException" />
    private void CheckReadRawAttributesXml()
    {
        if (!string.IsNullOrEmpty(_rawAttributesXml))
        {
            _attributes = LoadDynamicSettings(_rawAttributesXml, null);
            _rawAttributesXml = null;
        }
        _attributes ??= new StringStringDictionary();
    }

    /// <exception cref="ArgumentException" />
    /// <exception cref="FormatException" />
    /// <exception cref="IndexOutOfRangeException" />
    /// <exception cref="InvalidCastException" />
    /// <exception cref="KeyNotFoundException" />
    /// <exception cref="NotSupportedException" />
    /// <exception cref="OverflowException" />
    /// <exception cref="PathTooLongException" />
    /// <exception cref="SystemException" />
    /// <exception cref="UnauthorizedAccessException" />
    /// <exception cref="ValidationException" />
    /// <exception cref="WebExceptionBase" />
    /// <exception cref="ShouldNotHappenException" />
    protected override string StoreValues()
    {
        // All three raw XML blocks are parsed before saving; otherwise unread settings would be
        // written back as empty.
        CheckReadRawValuesXml();
        checkReadRawDynamicSettingsXml();
        CheckReadRawAttributesXml();
        return base.StoreValues();
    }

    /// <summary>
    ///     Setzt die ID dieses Objektes zurück.
    /// </summary>
    public void ResetID()
    {
        _id = 0;
    }

    /// <exception cref="ObjectDisposedException" />
    /// <exception cref="InvalidOperationException" />
    /// <exception cref="ArgumentException" />
    /// <exception cref="ArgumentOutOfRangeException" />
    /// <exception cref="InvalidCastException" />
    /// <exception cref="FormatException" />
    /// <exception cref="OverflowException" />
    private void storeOrderPosition()
    {
        // Only the order position column is updated, through parameters; the asset must already
        // have been stored so that _id matches a row.
        WebProject?.DataQuerier?.ExecuteNonQuery(
            @"UPDATE [Asset]
SET [OrderPosition]=@OrderPosition
WHERE [ID]=@ID",
           WebProject?.DataQuerier.CreateParameterCollection(
                WebProject?.DataQuerier.CreateParameter("@OrderPosition", _orderPosition),
                WebProject?.DataQuerier.CreateParameter("@ID", _id)),
            new DataCacheInformation("Asset"));
    }

    #endregion
}
