/*
 * Holds one directory import setup: the LDAP connection details, which groups and users to import,
 * and flags for how imported users are linked to groups. Each instance belongs to an
 * ActiveDirectoryImportConfigurationCollection, which creates it, passes it one XML node through
 * Load, and later gives it an element of its own document through Store. The password is kept in
 * its encrypted form in memory and in XML, and is decrypted only through LdapPassword, which the
 * ActiveDirectory property uses to build a connection. GetEffectiveGroupIDsToImport and
 * GetEffectiveUserIDsToImport combine an import mode with the selected IDs to produce the final
 * list of GUIDs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.LegacyRuntimeBase.DirectoryServices;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings
{
  public class ActiveDirectoryImportConfiguration : ICloneable
  {
    /// <summary>
    /// The import modes use the selected IDs in two ways: with IncludeSelected they are the whole
    /// list, and with ExcludeSelected they are removed from everything the directory returns. Load
    /// and copyFrom clear and refill these lists in place, so the list objects handed out by the
    /// properties never change.
    /// </summary>
    private readonly List<Guid> _selectedGroupIDs = new List<Guid>();
    private readonly List<Guid> _selectedUserIDs = new List<Guid>();
    private ActiveDirectoryImportMode _importGroupMode;
    private ActiveDirectoryImportMode _importUserMode;
    private string _ldapBaseDn;
    /// <summary>
    /// Holds the value returned by StringHelper.EncryptString, not the plain password; Load, Store
    /// and copyFrom move this encrypted form unchanged.
    /// </summary>
    private string _ldapPassword;
    private string _ldapServer;
    private string _ldapUserName;
    private string _loginDomainName;
    private string _name;
    /// <summary>
    /// A new configuration gets a fresh GUID. Load overwrites it from XML and copyFrom copies it,
    /// so a clone has the same ID as its source, and Delete matches on this ID.
    /// </summary>
    private Guid _uniqueID = Guid.NewGuid();
    /// <summary>
    /// The three flags default to true and keep that value if an instance is never loaded.
    /// </summary>
    private bool _connectUsersWithGroups = true;
    private bool _deactivateNotFoundUsers = true;
    private bool _disconnectUsersFromNonMemberGroups = true;
    /// <summary>
    /// Set by the constructor and by copyFrom; Delete uses it to reach the project's read-only
    /// state and the list to remove from.
    /// </summary>
    private ActiveDirectoryImportConfigurationCollection _owningCollection;

    public ActiveDirectoryImportConfiguration(
      ActiveDirectoryImportConfigurationCollection owningCollection)
    {
      _owningCollection = owningCollection;
    }

    public ActiveDirectory ActiveDirectory
    {
      get
      {
        // A new connection object is built on every read, so changes to the LDAP properties take
        // effect the next time this is read. The password goes through the LdapPassword getter so
        // the wrapper receives decrypted text, while the other three values come straight from
        // their fields.
        var configuration = new ActiveDirectoryConfiguration
        {
          LdapServer = _ldapServer,
          LdapBaseDN = _ldapBaseDn,
          LdapUserName = _ldapUserName,
          LdapPassword = LdapPassword
        };

        var activeDirectoryWrapper = new ActiveDirectory(configuration);
        return activeDirectoryWrapper;
      }
    }

    public ActiveDirectoryImportConfigurationCollection OwningCollection
    {
      get { return _owningCollection; }
    }

    public string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    public Guid UniqueID
    {
      get { return _uniqueID; }
    }

    public string LdapServer
    {
      get { return _ldapServer; }
      set { _ldapServer = value; }
    }

    public string LdapBaseDn
    {
      get { return _ldapBaseDn; }
      set { _ldapBaseDn = value; }
    }

    public string LdapUserName
    {
      get { return _ldapUserName; }
      set { _ldapUserName = value; }
    }

    /// <summary>
    /// Encrypts on set and decrypts on every get, so after the setter runs the field never holds
    /// plain text.
    /// </summary>
    public string LdapPassword
    {
      get { return StringHelper.DecryptString(_ldapPassword); }
      set { _ldapPassword = StringHelper.EncryptString(value); }
    }

    public string LoginDomainName
    {
      get { return _loginDomainName; }
      set { _loginDomainName = value; }
    }

    public ActiveDirectoryImportMode ImportGroupMode
    {
      get { return _importGroupMode; }
      set { _importGroupMode = value; }
    }

    public ActiveDirectoryImportMode ImportUserMode
    {
      get { return _importUserMode; }
      set { _importUserMode = value; }
    }

    /// <summary>
    /// Returns the live list, so callers change the selection by adding to or removing from it
    /// directly.
    /// </summary>
    public List<Guid> SelectedGroupIDs
    {
      get { return _selectedGroupIDs; }
    }

    public List<Guid> SelectedUserIDs
    {
      get { return _selectedUserIDs; }
    }

    public bool DeactivateNotFoundUsers
    {
      get { return _deactivateNotFoundUsers; }
      set { _deactivateNotFoundUsers = value; }
    }

    /// <summary>
    /// In case of even removed users are still connected to that group
    /// or not. Not connected user are connected after that forcefully,
    /// so if user should exist in that authentication configuration,
    /// he should be connected to proper role... So, if there are some
    /// administrators alread connected, they should be removed from
    /// those roles.
    /// </summary>
    public bool DisconnectUsersFromNonMemberGroups
    {
      get { return _disconnectUsersFromNonMemberGroups; }
      set { _disconnectUsersFromNonMemberGroups = value; }
    }

    /// <summary>
    /// In case of even removed roles are still connected to that user
    /// or not.
    /// </summary>
    public bool ConnectUsersWithGroups
    {
      get { return _connectUsersWithGroups; }
      set { _connectUsersWithGroups = value; }
    }

    /// <summary>
    /// The copy shares the owning collection and the UniqueID of this instance, but copyFrom fills
    /// the new instance's own ID lists with AddRange.
    /// </summary>
    public object Clone()
    {
      var newInstance = new ActiveDirectoryImportConfiguration(_owningCollection);
      newInstance.copyFrom(this);
      return newInstance;
    }

    public void Delete()
    {
      // Does nothing when the project is read-only. Otherwise it removes the first entry in the
      // owning collection whose UniqueID equals this one, which may be a clone rather than this
      // exact instance; if none matches, nothing changes. The removal stays in memory until the
      // collection's Store runs.
      if (!_owningCollection.WebProject.IsReadOnly)
      {
        int index =
          _owningCollection.FindIndex(
            o => o != null && o._uniqueID == _uniqueID);
        if (index >= 0)
          _owningCollection.RemoveAt(index);
      }
    }

    public override string ToString()
    {
      // Returns Name, which is null until a name is set or loaded.
      return Name;
    }

    /// <summary>
    /// Example: with ExcludeSelected, a directory returning groups A, B and C and a selection of B
    /// gives A and C.
    /// </summary>
    public IEnumerable<Guid> GetEffectiveGroupIDsToImport(ActiveDirectory ad)
    {
      // IncludeSelected returns the stored list itself without querying the directory, so the
      // caller gets the live list rather than a copy.
      if (_importGroupMode == ActiveDirectoryImportMode.IncludeSelected)
        return _selectedGroupIDs;

      var allNewGroupsList = new List<Guid>();
      ADGroupInfo[] adaptedLdapGroupInfos = ad.GetGroupInfos();
      // A null result from the directory counts as no groups, giving an empty list for both All
      // and ExcludeSelected.
      if (adaptedLdapGroupInfos != null)
        allNewGroupsList.AddRange(
          adaptedLdapGroupInfos.Select(info => info.Guid));

      switch (_importGroupMode)
      {
        case ActiveDirectoryImportMode.All:
          return allNewGroupsList;
        case ActiveDirectoryImportMode.ExcludeSelected:
          return
            allNewGroupsList.Where(guid => !_selectedGroupIDs.Contains(guid)).
              ToList();
        case ActiveDirectoryImportMode.IncludeSelected:
        // Reached only for a mode other than All or ExcludeSelected, because IncludeSelected has
        // already returned above.
        default:
          throw new Exception(
            string.Format("Unknown group import mode {0}.",
                          _importGroupMode));
      }
    }

    /// <summary>
    /// Works like GetEffectiveGroupIDsToImport but over users: IncludeSelected returns the
    /// selection, All returns every user GUID from the directory, and ExcludeSelected drops the
    /// selected ones.
    /// </summary>
    public IEnumerable<Guid> GetEffectiveUserIDsToImport(ActiveDirectory ad)
    {
      if (_importUserMode == ActiveDirectoryImportMode.IncludeSelected)
        return _selectedUserIDs;

      var allNewUsersList = new List<Guid>();
      ADUserInfo[] adaptedLdapUserInfos = ad.GetUserInfos();
      if (adaptedLdapUserInfos != null)
        allNewUsersList.AddRange(
          adaptedLdapUserInfos.Select(info => info.Guid));

      switch (_importUserMode)
      {
        case ActiveDirectoryImportMode.All:
          return allNewUsersList;
        case ActiveDirectoryImportMode.ExcludeSelected:
          return
            allNewUsersList.Where(guid => !_selectedUserIDs.Contains(guid)).
              ToList();
        case ActiveDirectoryImportMode.IncludeSelected:
        default:
          throw new Exception(string.Format("Unknown user import mode {0}.",
                                            _importUserMode));
      }
    }

    /// <summary>
    /// Reads one configuration element written by Store; the attribute names must match those used
    /// in Store.
    /// </summary>
    internal void Load(XmlNode node)
    {
      if (node.Attributes != null)
      {
        XmlHelper.ReadAttribute(out _name, node.Attributes["name"]);
        XmlHelper.ReadAttribute(out _uniqueID, node.Attributes["uniqueID"]);
        XmlHelper.ReadAttribute(out _ldapServer, node.Attributes["ldapServer"]);
        XmlHelper.ReadAttribute(out _ldapBaseDn, node.Attributes["ldapBaseDN"]);
        XmlHelper.ReadAttribute(out _ldapUserName, node.Attributes["ldapUserName"]);
        // Reads the password attribute straight into the field, so it stays in the encrypted form
        // that Store wrote.
        XmlHelper.ReadAttribute(out _ldapPassword, node.Attributes["ldapPassword"]);
        XmlHelper.ReadAttribute(out _loginDomainName, node.Attributes["loginDomainName"]);
        XmlHelper.ReadAttribute(out _deactivateNotFoundUsers, node.Attributes["deactivateNotFoundUsers"]);
        XmlHelper.ReadAttribute(out _disconnectUsersFromNonMemberGroups, node.Attributes["disconnectUsersFromNonMemberGroups"]);
        XmlHelper.ReadAttribute(out _connectUsersWithGroups, node.Attributes["connectUsersWithGroups"]);
      }

      string rawValue;
      if (node.Attributes != null)
      {
        XmlHelper.ReadAttribute(out rawValue, node.Attributes["importGroupMode"]);
        // A missing or empty mode falls back to All. Any other value is parsed ignoring case, and
        // text that names no member makes Enum.Parse throw.
        if (string.IsNullOrEmpty(rawValue))
          _importGroupMode = ActiveDirectoryImportMode.All;
        else
          _importGroupMode = (ActiveDirectoryImportMode) Enum.Parse(typeof (ActiveDirectoryImportMode), rawValue, true);
      }

      if (node.Attributes != null)
      {
        XmlHelper.ReadAttribute(out rawValue, node.Attributes["importUserMode"]);
        if (string.IsNullOrEmpty(rawValue))
          _importUserMode = ActiveDirectoryImportMode.All;
        else
          _importUserMode = (ActiveDirectoryImportMode) Enum.Parse(typeof (ActiveDirectoryImportMode), rawValue, true);
      }

      // Both lists are cleared before reading, so loading replaces the selection instead of
      // appending to it; entries that read as Guid.Empty are skipped.
      _selectedGroupIDs.Clear();
      XmlNodeList xmlNodeList = node.SelectNodes("groupIDsToImport/groupIDToImport");
      if (xmlNodeList != null)
      {
        foreach (XmlNode subNode in xmlNodeList)
        {
          if (subNode.Attributes != null)
          {
            Guid groupId;
            XmlHelper.ReadAttribute(out groupId, subNode.Attributes["groupID"]);
            if (groupId != Guid.Empty)
              _selectedGroupIDs.Add(groupId);
          }
        }
      }

      {
        _selectedUserIDs.Clear();
        XmlNodeList subNodes = node.SelectNodes("userIDsToImport/userIDToImport");
        if (subNodes != null)
        {
          foreach (XmlNode subNode in subNodes)
          {
            if (subNode.Attributes != null)
            {
              Guid userId;
              XmlHelper.ReadAttribute(out userId, subNode.Attributes["userID"]);
              if (userId != Guid.Empty)
                _selectedUserIDs.Add(userId);
            }
          }
        }
      }
    }

    /// <summary>
    /// Writes attributes onto the given element and nests the selected IDs as child elements; the
    /// caller creates the element and adds it to its document.
    /// </summary>
    internal void Store(XmlElement rootElement)
    {
      XmlDocument ownerDocument = rootElement.OwnerDocument;

      rootElement.SetAttribute("name", _name);
      rootElement.SetAttribute("uniqueID", _uniqueID.ToString());
      rootElement.SetAttribute("ldapServer", _ldapServer);
      rootElement.SetAttribute("ldapBaseDN", _ldapBaseDn);
      rootElement.SetAttribute("ldapUserName", _ldapUserName);
      rootElement.SetAttribute("ldapPassword", _ldapPassword);
      rootElement.SetAttribute("loginDomainName", _loginDomainName);
      // Booleans are written with the invariant culture, giving True or False whatever the
      // machine's language.
      rootElement.SetAttribute("deactivateNotFoundUsers", _deactivateNotFoundUsers.ToString(CultureInfo.InvariantCulture));
      rootElement.SetAttribute("disconnectUsersFromNonMemberGroups", _disconnectUsersFromNonMemberGroups.ToString(CultureInfo.InvariantCulture));
      rootElement.SetAttribute("connectUsersWithGroups", _connectUsersWithGroups.ToString(CultureInfo.InvariantCulture));
      // Modes are written by member name, which Load parses back with Enum.Parse.
      rootElement.SetAttribute("importGroupMode", _importGroupMode.ToString());
      rootElement.SetAttribute("importUserMode", _importUserMode.ToString());

      // An empty selection writes no child element at all; Load then finds no nodes and leaves the
      // list empty, so the round trip still holds.
      if (_selectedGroupIDs.Count > 0 && ownerDocument != null)
      {
        XmlElement groupIDsToImportElement = ownerDocument.CreateElement("groupIDsToImport");
        rootElement.AppendChild(groupIDsToImportElement);
        foreach (Guid groupId in _selectedGroupIDs)
        {
          XmlElement groupIDToImportElement = ownerDocument.CreateElement("groupIDToImport");
          groupIDsToImportElement.AppendChild(groupIDToImportElement);
          groupIDToImportElement.SetAttribute("groupID", groupId.ToString());
        }
      }

      if (_selectedUserIDs.Count > 0 && ownerDocument != null)
      {
        XmlElement userIDsToImportElement = ownerDocument.CreateElement("userIDsToImport");
        rootElement.AppendChild(userIDsToImportElement);
        foreach (Guid userId in _selectedUserIDs)
        {
          XmlElement userIDToImportElement = ownerDocument.CreateElement("userIDToImport");
          userIDsToImportElement.AppendChild(userIDToImportElement);
          userIDToImportElement.SetAttribute("userID", userId.ToString());
        }
      }
    }

    /// <summary>
    /// Copies every field. The ID lists are copied item by item into this instance's own lists, so
    /// later changes to either selection do not affect the other.
    /// </summary>
    private void copyFrom(ActiveDirectoryImportConfiguration source)
    {
      _name = source._name;
      _uniqueID = source._uniqueID;
      _ldapServer = source._ldapServer;
      _ldapBaseDn = source._ldapBaseDn;
      _ldapUserName = source._ldapUserName;
      _ldapPassword = source._ldapPassword;
      _loginDomainName = source._loginDomainName;
      _deactivateNotFoundUsers = source._deactivateNotFoundUsers;
      _disconnectUsersFromNonMemberGroups = source._disconnectUsersFromNonMemberGroups;
      _connectUsersWithGroups = source._connectUsersWithGroups;
      _importGroupMode = source._importGroupMode;
      _importUserMode = source._importUserMode;

      _selectedGroupIDs.Clear();
      _selectedGroupIDs.AddRange(source._selectedGroupIDs);

      _selectedUserIDs.Clear();
      _selectedUserIDs.AddRange(source._selectedUserIDs);

      _owningCollection = source._owningCollection;
    }
  }
}
