using System;
using System.Data;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using ZetaAsync;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs {
  /// <summary>
  /// A column in a page layout: links one page and one paragraph to a named area, with a sort
  /// position among sibling columns. Rows live in the ParagraphColumn table.
  /// </summary>
  [DebuggerDisplay("ID = {_id}, order = {OrderPosition}")]
  public class WebParagraphColumn : WebEntityBase, IUniqueStoreID, IComparable, IEquatable<WebParagraphColumn>, IComparable<WebParagraphColumn>, ICloneableExtended, IWebParagraphColumn, IOrderPosition {
    #region Fields
    private string _areaName;
    private int _id;
    private int _orderPosition;
    private int _pageID;

    private int _paragraphID;
    private string _uniqueStoreID;
    #endregion

    #region Construction and Destruction
    public WebParagraphColumn(WebProject webProject)
      : base(webProject) {
    }
    #endregion

    /// <summary>
    /// A column counts as empty until it has a database ID, so a new instance stays empty until its
    /// first Store assigns one.
    /// </summary>
    public override bool IsEmpty {
      get { return ID <= 0; }
    }

    #region Members
    /// <summary>
    /// Setting the ID to zero makes the next Store insert a new row instead of updating the old
    /// one.
    /// </summary>
    public void ResetID() {
      _id = 0;
    }

    /// <summary>
    /// Every read goes through the paragraph manager; only the ID is held. Assigning null stores 0.
    /// </summary>
    public WebParagraph Paragraph {
      get { return WebProject.ParagraphManager.GetParagraphByID(_paragraphID); }
      set { _paragraphID = value == null ? 0 : value.ID; }
    }

    public WebPage Page {
      get { return WebProject.PageManager.GetPageByID(_pageID, DataCacheUsage.Normal); }
      set { _pageID = value == null ? 0 : value.ID; }
    }


    #endregion

    public int ID {
      get { return _id; }
    }

    public string AreaName {
      get { return _areaName; }
      set { _areaName = value; }
    }

    public int PageID {
      get { return _pageID; }
      set { _pageID = value; }
    }

    public int ParagraphID {
      get { return _paragraphID; }
      set { _paragraphID = value; }
    }

    #region IComparable Members
    ///<summary>
    /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
    ///</summary>
    ///<returns>
    /// A value that indicates the relative order of the objects being compared. The return value has these meanings: Value Meaning 
    ///                   Less than zero This instance precedes <paramref name="obj"/> in the sort order. 
    /// Zero This instance occurs in the same position in the sort order as <paramref name="obj"/>. 
    /// Greater than zero This instance follows <paramref name="obj"/> in the sort order. 
    /// 
    ///</returns>
    ///<param name="obj">An object to compare with this instance. </param>
    public int CompareTo(object obj) {
      return CompareTo(obj as WebParagraphColumn);
    }
    #endregion

    #region IComparable<WebParagraphColumn> Members
    /// <summary>
    /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
    /// </summary>
    /// <returns>
    /// A value that indicates the relative order of the objects being compared. The return value has these meanings: 
    /// Value 
    /// Meaning 
    /// Less than zero
    /// This instance precedes <paramref name="other"/> in the sort order. 
    /// Zero
    /// This instance occurs in the same position in the sort order as <paramref name="other"/>. 
    /// Greater than zero
    /// This instance follows <paramref name="other"/> in the sort order. 
    /// </returns>
    /// <param name="other">An object to compare with this instance. </param>
    public int CompareTo(WebParagraphColumn other) {
      // A null argument sorts after this instance.
      if (other == null)
        return -1;
      // Equal IDs mean the same column whatever the order positions, so Equals matches on ID. With
      // different IDs the order position decides, and two columns at the same position fall back
      // to ID order.
      int compare = _id.CompareTo(other._id);
      if (compare == 0)
        return 0;
      compare = _orderPosition.CompareTo(other._orderPosition);
      if (compare == 0)
        compare = _id.CompareTo(other._id);
      return compare;
    }
    #endregion

    #region IEquatable<WebParagraphColumn> Members
    /// <summary>
    /// Indicates whether the current object is equal to another object of the same type.
    /// </summary>
    /// <returns>
    /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
    /// </returns>
    /// <param name="other">An object to compare with this object.</param>
    public bool Equals(WebParagraphColumn other) {
      return CompareTo(other) == 0;
    }
    #endregion

    #region IOrderPosition Members

    public void StoreOrderPosition(OrderPositionStoreInformation information) => StoreOrderPosition(information.PostExecuteCallback, information.AsynchronousMode, information.UserValue);

    /// <summary>
    /// Writes only the order position, not the whole row. The cast assumes outputInformation is a
    /// StoreInformation or null.
    /// </summary>
    public void StoreOrderPosition(object postExecuteCallback, AsynchronousMode asynchronousMode,
      object outputInformation) {
      OrderPositionHelper.SafeStoreOrderPosition(postExecuteCallback, asynchronousMode,
        outputInformation, delegate {
                             var storeInformation =
                               (StoreInformation)outputInformation;
                             storeOrderPosition(storeInformation);
                           });
    }

    public int OrderPosition {
      get { return _orderPosition; }
      set { _orderPosition = value; }
    }
    #endregion

    #region IUniqueStoreID Members

    public string UniqueStoreID {
      get { return _uniqueStoreID; }
    }
    #endregion

    #region Methods

    public WebPageItemCollection GetPageItems(PageItemRetrieveActiveMode retrieveActiveMode) {
      return WebProject.ParagraphManager.GetPageItemsForParagraphColumn(ID, retrieveActiveMode);
    }

    #endregion

    /// <summary>
    /// Updates the existing row in place, so it requires a stored ID; the row is never created
    /// here.
    /// </summary>
    private void storeOrderPosition(StoreInformation storeInformation) {
      if (IsEmpty)
        throw new Exception("This function should only be called for non-empty objects.");
      // Dependency checks run before and after the write unless the caller passes information that
      // turns them off. A null storeInformation always runs them.
      if ((storeInformation == null) || storeInformation.MustCheckDependencies)
        WebProject.DependencyManager.CheckDependenciesPosition(this,
          DependencyCheckMode.BeforeStore, storeInformation);
      using (var updater = WebProject.DataQuerier.CreateUpdater()) {
        updater.Open(new DataCacheInformation("ParagraphColumn"),
          $"SELECT * FROM [ParagraphColumn] WHERE [ID]={_id}");
        DataRow row = updater.Row;
        // A fresh UniqueStoreID marks the row as changed on every write, even when only the order
        // moved.
        row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
        row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
        updater.Update(IdentityControl.DontGetIdentity);
      }
      if ((storeInformation == null) || storeInformation.MustCheckDependencies)
        WebProject.DependencyManager.CheckDependenciesPosition(this,
          DependencyCheckMode.AfterStore, storeInformation);
    }

    /// <summary>
    /// The field reads must match the column names written in Store; a renamed column has to change
    /// in both.
    /// </summary>
    public override void Load(DataRow row) {
      base.Load(row);
      DBHelper.ReadField(out _id, row["ID"]);
      DBHelper.ReadField(out _uniqueStoreID, row["UniqueStoreID"]);
      DBHelper.ReadField(out _pageID, row["PageID"]);
      DBHelper.ReadField(out _paragraphID, row["ParagraphID"]);
      DBHelper.ReadField(out _areaName, row["AreaName"]);
      DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
    }

    /// <summary>
    /// Page and paragraph go through WriteFieldInteger, while the other fields use WriteField.
    /// </summary>
    protected override void Store(DataRow row, StoreInformation storeInformation) {
      base.Store(row, storeInformation);
      row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
      row["PageID"] = DBHelper.WriteFieldInteger(_pageID);
      row["ParagraphID"] = DBHelper.WriteFieldInteger(_paragraphID);
      row["AreaName"] = DBHelper.WriteField(_areaName);
      row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
    }

    /// <summary>
    /// In a read-only project Store does nothing at all: no write, no dependency checks and no new
    /// ID.
    /// </summary>
    public override void Store(StoreInformation storeInformation) {
      if (!WebProject.IsReadOnly) {
        base.Store(storeInformation);
        if ((storeInformation == null) || storeInformation.MustCheckDependencies)
          WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore,
            storeInformation);
        using (var updater = WebProject.DataQuerier.CreateUpdater()) {
          updater.Open(new DataCacheInformation("ParagraphColumn"),
            $"SELECT * FROM [ParagraphColumn] WHERE [ID]={_id}");
          // With ID 0 no row matches the query, so a new row is added; Update then writes the
          // generated identity back into _id.
          DataRow row = updater.CheckGetOrAddNewRow();
          Store(row, storeInformation);
          updater.Update(ref _id, "ParagraphColumn");
        }
        if ((storeInformation == null) || storeInformation.MustCheckDependencies)
          WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore,
            storeInformation);
      }
    }

    /// <summary>
    /// Deleting does not clear _id, so the instance still reports its old ID and counts as
    /// non-empty afterward.
    /// </summary>
    public override void Delete(StoreInformation storeInformation) {
      if (!WebProject.IsReadOnly) {
        base.Delete(storeInformation);
        if ((storeInformation == null) || storeInformation.MustCheckDependencies)
          WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete,
            storeInformation);
        // The row goes by ID alone; the page items this column lists are not removed here.
        WebProject.DataQuerier.ExecuteNonQuery("DELETE FROM [ParagraphColumn] WHERE [ID]=@ID",
          WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", ID)),
          new DataCacheInformation("ParagraphColumn"));
        if ((storeInformation == null) || storeInformation.MustCheckDependencies)
          WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete,
            storeInformation);
      }
    }
    #region ICloneableExtended Members

    public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation) {
      base.CopyFrom(source, storeInformation);
      // Copies the ID and UniqueStoreID too, so a copy stores over the same row unless ResetID is
      // called first. Sources of another type only take the base fields.
      if (!ReferenceEquals(source, this)) {
        var wpc = source as WebParagraphColumn;
        if (wpc != null) {
          _id = wpc._id;
          _uniqueStoreID = wpc._uniqueStoreID;
          _pageID = wpc._pageID;
          _paragraphID = wpc._paragraphID;
          _areaName = wpc._areaName;
          _orderPosition = wpc._orderPosition;
        }
      }
    }
    #endregion

    #region IWebParagraphColumn Members

    IWebParagraph IWebParagraphColumn.Paragraph {
      get { return Paragraph; }
    }

    int IWebParagraphColumn.DatabaseID {
      get { return ID; }
    }
    #endregion
  }

  public class WebParagraphColumnCollection : System.Collections.Generic.List<WebParagraphColumn> {
    public WebParagraphColumnCollection() {
    }

    public WebParagraphColumnCollection(System.Collections.Generic.IEnumerable<WebParagraphColumn> collection)
      : base(collection) {
    }

    public WebParagraphColumnCollection(int capacity)
      : base(capacity) {
    }
  }
}
