#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

#endregion Using Directives

namespace NorvoFen.RuntimeBusinessLogic.Template.Themes
{
  /// <summary>
  /// Represents the theme configuration with all its items.
  /// </summary>
  public class ThemeConfiguration
  {
    #region Fields
    /// <summary>
    /// The items are loaded from "theme.xml" in the theme's base folder. Store writes them back to
    /// the same file.
    /// </summary>
    private readonly Theme _theme;
    private int _id;

    private string _themeName;
    private string _themeUrl;
    private string _themeDescription;
    private readonly ThemeItemCollection _items = new ThemeItemCollection(); 
    #endregion Fields

    #region Ctors

    /// <summary>
    /// Create the theme configuration for given theme.
    /// </summary>
    /// <param name="theme">The theme holding this theme configuration.</param>
    public ThemeConfiguration(Theme theme)
    {
      _theme = theme;
      this.load();
    }
    #endregion Ctors

    #region Properties

    /// <summary>
    /// The URL where the theme was downloaded from.
    /// </summary>
    public string ThemeUrl
    {
      get { return _themeUrl; }
      set
      {
        _themeUrl = value;
      }
    }

    public string ThemeDescription
    {
      get { return _themeDescription; }
      set
      {
        _themeDescription = value;
      }
    }

    /// <summary>
    /// Generates a new ID that shall be used for this theme and stored in the file.
    /// </summary>
    internal void GenerateNewID()
    {
      // Math.Abs of a hash can be zero, and Math.Abs(int.MinValue) throws an OverflowException.
      _id = Math.Abs(Guid.NewGuid().GetHashCode());
    }

    public ThemeItemCollection AllItems
    {
      get
      {
        return _items;
      }
    }

    private IEnumerable<ThemeItem> RootItems
    {
      get
      {
        return ThemeColorSuggestor.GetRootItems(_items);
      }
    }

    /// <summary>
    /// Does nothing when the base folder is unknown or the file is missing, which leaves an empty
    /// configuration with ID 0.
    /// </summary>
    private void load()
    {
      if (configurationFilePath != null)
      {
        if (configurationFilePath.Exists)
        {
          var doc = XmlHelper.LoadXmlDocumentFromFile(configurationFilePath.FullName);

          this._items.Clear();
          var items = doc.SelectNodes("/theme/items/item");
          if (items != null)
          {
            int sortIndex = 0;
            foreach (XmlNode itemNode in items)
            {
              var item = new ThemeItem(this);
              // Load takes sortIndex by reference and may advance it, for example for nested
              // items. The increment after it keeps the indexes distinct across the top-level
              // items.
              item.Load(null, itemNode, ref sortIndex);
              _items.Add(item);
              sortIndex++;
            }
          }

          {
            var themeNode = doc.SelectSingleNode("/theme");
            if (themeNode != null)
            {
              // This reads the attributes after the items, so an ID of 0 or a missing ID is
              // replaced by a new one on the next Store.
              XmlHelper.ReadAttribute(out _id, themeNode.Attributes["id"]);
              XmlHelper.ReadAttribute(out _themeName, themeNode.Attributes["name"]);
              XmlHelper.ReadAttribute(out _themeUrl, themeNode.Attributes["url"]);
              
              {
                var themeDescriptionNode = themeNode.SelectSingleNode("description");
                if (themeDescriptionNode != null)
                {
                  _themeDescription = themeDescriptionNode.InnerText;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Stores the theme configuration.
    /// </summary>
    public void Store()
    {
      var doc = XmlHelper.CreateDocument(Encoding.UTF8);
      // Whitespace is preserved so that text in the description and items keeps its line breaks
      // when saved.
      doc.PreserveWhitespace = true;

      var root = doc.CreateElement("theme");
      doc.AppendChild(root);

      // store the ID
      if (_id <= 0)
      {
        GenerateNewID();
      }
      XmlAttribute attr = doc.CreateAttribute("id");
      attr.Value = _id.ToString();
      root.Attributes.Append(attr);

      attr = doc.CreateAttribute("name");
      attr.Value = _themeName;
      root.Attributes.Append(attr);

      attr = doc.CreateAttribute("url");
      attr.Value = _themeUrl;
      root.Attributes.Append(attr);

      // store description
      if (!string.IsNullOrEmpty(_themeDescription))
      {
        var description = doc.CreateElement("description");
        description.InnerText = _themeDescription.Trim();
        root.AppendChild(description);
      }


      // store items
      var items = doc.CreateElement("items");
      root.AppendChild(items);
      // Sorting before the write fixes the order of the stored items. Only root items are written,
      // and each root item stores its own descendants.
      this._items.Sort();
      foreach (ThemeItem item in this.RootItems)
      {
        var itemNode = doc.CreateElement("item");
        items.AppendChild(itemNode);

        item.Store(itemNode);
      }

      if (configurationFilePath.Exists)
      {
        // The existing file is deleted first, so Save creates the file anew instead of writing
        // over its current contents.
        configurationFilePath.Delete();
      }

      doc.Save(this.configurationFilePath.FullName);
    }

    /// <summary>
    /// The appropriate theme repository.
    /// </summary>
    public Theme Theme
    {
      get { return this._theme; }
    }

    /// <summary>
    /// Name of the directory containing the resources of the theme.
    /// </summary>
    public string ThemeFolderName
    {
      get { return this._theme.BaseFolderPath.Name; }
    }

    /// <summary>
    /// The name of the theme.
    /// </summary>
    public string ThemeName
    {
      get
      {
        if (string.IsNullOrEmpty(_themeName))
        {
          return ThemeFolderName;
        }

        return _themeName;
      }
      set
      {
        _themeName = value;
      }
    }

    /// <summary>
    /// The path of the file holding the appropriate configuration.
    /// </summary>
    private FileInfo configurationFilePath
    {
      get
      {
        // Returns null when the theme has no base folder. Load tolerates this, but Store would
        // then fail.
        if (this._theme.BaseFolderPath == null) return null;

        return new FileInfo(PathHelper.Combine(this._theme.BaseFolderPath.FullName, "theme.xml"));
      }
    }

    /// <summary>
    /// The ID of the theme.
    /// </summary>
    public int ID
    {
      get { return this._id; }
    }
    #endregion Properties

    #region Public Methods

    /// <summary>
    /// Clones this theme configuration.
    /// </summary>
    public ThemeConfiguration Clone(Theme theme)
    {
      // The constructor first loads the target theme's own file, and CopyFrom then overwrites that
      // data. The clone always gets a new ID so that it does not collide with the source.
      var result = new ThemeConfiguration(theme);
      result.CopyFrom(this);
      return result;
    }

    private void CopyFrom(ThemeConfiguration source)
    {
      _id = 0;
      GenerateNewID();

      _themeName = source._themeName;
      _themeUrl = source._themeUrl;
      _themeDescription = source._themeDescription;

      // clone items
      this._items.Clear();
      foreach (ThemeItem item in source._items)
      {
        // Each item is cloned with the new configuration as its owner, so no item is shared
        // between the two configurations.
        _items.Add(item.Clone(this));
      }
    }

    #endregion Public Methods
  }
}
