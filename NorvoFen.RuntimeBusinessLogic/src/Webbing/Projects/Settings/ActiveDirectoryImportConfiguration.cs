/*
 * Holds one Active Directory import setup: the LDAP connection details, login domain, import modes
 * for groups and users, selected group and user GUIDs, and three synchronisation flags. The owning
 * collection calls Load with one configuration XML node when it reads project settings, and Store
 * to write the same attributes and child elements back. GetEffectiveGroupIDsToImport and
 * GetEffectiveUserIDsToImport combine an import mode with the selected GUIDs and, except in
 * IncludeSelected mode, with the GUIDs reported by the directory. The password field only ever
 * holds what the LdapPassword setter produced through StringHelper.EncryptString; readers go
 * through the getter.
 */
using System.Collections.Generic;
using System.Globalization;
using Ralvenor.VoyagerLibrary.Common;
using System;
using System.Xml;
using System.Linq;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.LegacyRuntimeBase.DirectoryServices;
using NorvoFen.RuntimeBusinessLogic.Common;
using ActiveDirectory=NorvoFen.LegacyRuntimeBase.DirectoryServices.ActiveDirectory;


// ReSharper disable CheckNamespace

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings
{
    /// <summary>
    /// Each instance points back to its collection, which Delete uses to remove it and which
    /// supplies the project's read-only state.
    /// </summary>
    public class ActiveDirectoryImportConfiguration : ICloneable
    {
        /// <summary>
        /// These GUIDs mean different things per import mode: the only groups to import in
        /// IncludeSelected, and the groups to skip in ExcludeSelected.
        /// </summary>
        readonly List<Guid> _selectedGroupIDs;
        readonly List<Guid> _selectedUserIDs;
        bool _connectUsersWithGroups;
        bool _deactivateNotFoundUsers;
        bool _disconnectUsersFromNonMemberGroups;
        ActiveDirectoryImportMode _importGroupMode;
        ActiveDirectoryImportMode _importUserMode;
        string _ldapBaseDn;
        /// <summary>
        /// Holds the output of StringHelper.EncryptString, not the text given to the setter; Load,
        /// Store and copyFrom move this stored form unchanged.
        /// </summary>
        string _ldapPassword;
        string _ldapServer;
        string _ldapUserName;
        string _loginDomainName;
        string _name;
        Guid _uniqueID;

        /// <summary>
        /// The three synchronisation flags start as true and a fresh GUID is assigned; Load and
        /// copyFrom overwrite these later.
        /// </summary>
        public ActiveDirectoryImportConfiguration(ActiveDirectoryImportConfigurationCollection owningCollection)
        {
            _selectedGroupIDs = new List<Guid>();
            _selectedUserIDs = new List<Guid>();

            _connectUsersWithGroups = true;
            _deactivateNotFoundUsers = true;
            _disconnectUsersFromNonMemberGroups = true;

            _uniqueID = Guid.NewGuid();
            OwningCollection = owningCollection;
        }

        /// <summary>
        /// A new ActiveDirectory is built on every read, so property changes made in between take
        /// effect on the next access.
        /// </summary>
        public ActiveDirectory ActiveDirectory
        {
            get
            {
                var adc = new ActiveDirectoryConfiguration
                {
                    LdapServer = _ldapServer,
                    LdapBaseDN = _ldapBaseDn,
                    LdapUserName = _ldapUserName,
                    LdapPassword = LdapPassword
                };

                return new ActiveDirectory(adc);
            }
        }

        public ActiveDirectoryImportConfigurationCollection OwningCollection { get; private set; }

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public Guid UniqueID => _uniqueID;

        public string LdapServer
        {
            get => _ldapServer;
            set => _ldapServer = value;
        }

        public string LdapBaseDn
        {
            get => _ldapBaseDn;
            set => _ldapBaseDn = value;
        }

        public string LdapUserName
        {
            get => _ldapUserName;
            set => _ldapUserName = value;
        }

        public string LdapPassword
        {
            get => StringHelper.DecryptString(_ldapPassword, false);
            set => _ldapPassword =StringHelper.EncryptString(value);
        }

        public string LoginDomainName
        {
            get => _loginDomainName;
            set => _loginDomainName = value;
        }

        public ActiveDirectoryImportMode ImportGroupMode
        {
            get => _importGroupMode;
            set => _importGroupMode = value;
        }

        public ActiveDirectoryImportMode ImportUserMode
        {
            get => _importUserMode;
            set => _importUserMode = value;
        }

        /// <summary>
        /// Callers receive the live lists, so adding or removing GUIDs here changes this
        /// configuration directly and is what Store writes out.
        /// </summary>
        public List<Guid> SelectedGroupIDs => _selectedGroupIDs;
        public List<Guid> SelectedUserIDs => _selectedUserIDs;

        public bool DeactivateNotFoundUsers
        {
            get => _deactivateNotFoundUsers;
            set => _deactivateNotFoundUsers = value;
        }

        public bool DisconnectUsersFromNonMemberGroups
        {
            get => _disconnectUsersFromNonMemberGroups;
            set => _disconnectUsersFromNonMemberGroups = value;
        }

        public bool ConnectUsersWithGroups
        {
            get => _connectUsersWithGroups;
            set => _connectUsersWithGroups = value;
        }

        #region ICloneable メンバ

        /// <summary>
        /// The copy gets its own lists but the same UniqueID and owning collection as the original,
        /// via copyFrom.
        /// </summary>
        public object Clone()
        {
            var res = new ActiveDirectoryImportConfiguration(OwningCollection);
            res.copyFrom(this);
            return res;
        }

        #endregion

        /// <summary>
        /// Does nothing unless the project is writable; the removal only changes the in-memory list
        /// until the collection's Store is called.
        /// </summary>
        public void Delete()
        {
            if (OwningCollection.WebProject.ReadOnlyMode == ReadOnlyMode.Writable)
            {
                // Matches by UniqueID, not by reference, so a clone that shares this ID removes
                // the first entry in the list that has it.
                var index = OwningCollection.FindIndex(o => o._uniqueID == _uniqueID);
                if (index >= 0)
                {
                    OwningCollection.RemoveAt(index);
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// In IncludeSelected mode the directory is not queried; in All and ExcludeSelected the
        /// group GUIDs come from ad.GetGroupInfos.
        /// </summary>
        public IEnumerable<Guid> GetEffectiveGroupIDsToImport(ActiveDirectory ad)
        {
            // Returns the field list itself, so changing the result changes this configuration's
            // selection.
            if (_importGroupMode == ActiveDirectoryImportMode.IncludeSelected) return _selectedGroupIDs;

            var allGroupGuids = new List<Guid>();
            var infos = ad.GetGroupInfos();

            // A null result from the directory is treated as no groups, giving an empty list in
            // All and ExcludeSelected modes.
            if (infos != null)
                allGroupGuids.AddRange(infos.Select(info => info.Guid));

            switch (_importGroupMode)
            {
                case ActiveDirectoryImportMode.All:
                    return allGroupGuids;
                case ActiveDirectoryImportMode.ExcludeSelected:
                    // Example: the directory returns groups A, B and C, and B is selected, so
                    // ExcludeSelected returns A and C; a selected GUID absent from the directory
                    // has no effect.
                    return allGroupGuids.Where(guid => !_selectedGroupIDs.Contains(guid)).ToList();
                default:
                    // Reached only after the directory has already been queried, since the
                    // IncludeSelected check is the only test made before the call.
                    throw new ZpRuntimeBusinessLogicException($"Unknown group import mode {_importGroupMode}.");
            }
        }


        /// <summary>
        /// Same rules as the group version, with user GUIDs from ad.GetUserInfos and the user
        /// import mode.
        /// </summary>
        public IEnumerable<Guid> GetEffectiveUserIDsToImport(ActiveDirectory ad)
        {
            if (_importUserMode == ActiveDirectoryImportMode.IncludeSelected) return _selectedUserIDs;

            var allUserGuids = new List<Guid>();
            var infos = ad.GetUserInfos();

            if (infos != null)
                allUserGuids.AddRange(infos.Select(info => info.Guid));

            switch (_importUserMode)
            {
                case ActiveDirectoryImportMode.All:
                    return allUserGuids;
                case ActiveDirectoryImportMode.ExcludeSelected:
                    return allUserGuids.Where(guid => !_selectedUserIDs.Contains(guid)).ToList();
                default:
                    throw new ZpRuntimeBusinessLogicException($"Unknown user import mode {_importUserMode}.");
            }
        }


        /// <summary>
        /// Reads attributes, import modes and selected GUIDs from one configuration node produced
        /// by Store.
        /// </summary>
        internal void Load(XmlNode node)
        {
            // When the node has no attributes, the fields keep their current values, such as the
            // constructor defaults.
            if (node.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _name, node.Attributes["name"]);
                XmlHelper.ReadAttribute(out _uniqueID, node.Attributes["uniqueID"]);
                XmlHelper.ReadAttribute(out _ldapServer, node.Attributes["ldapServer"]);
                XmlHelper.ReadAttribute(out _ldapBaseDn, node.Attributes["ldapBaseDN"]);
                XmlHelper.ReadAttribute(out _ldapUserName, node.Attributes["ldapUserName"]);
                XmlHelper.ReadAttribute(out _ldapPassword, node.Attributes["ldapPassword"]);
                XmlHelper.ReadAttribute(out _loginDomainName, node.Attributes["loginDomainName"]);
                XmlHelper.ReadAttribute(out _deactivateNotFoundUsers, node.Attributes["deactivateNotFoundUsers"]);
                XmlHelper.ReadAttribute(out _disconnectUsersFromNonMemberGroups,
                    node.Attributes["disconnectUsersFromNonMemberGroups"]);
                XmlHelper.ReadAttribute(out _connectUsersWithGroups, node.Attributes["connectUsersWithGroups"]);
            }
            {
                string tmp;
                if (node.Attributes != null)
                {
                    XmlHelper.ReadAttribute(out tmp, node.Attributes["importGroupMode"]);
                    // A missing or empty mode attribute means All.
                    if (string.IsNullOrEmpty(tmp))
                    {
                        _importGroupMode = ActiveDirectoryImportMode.All;
                    }
                    else
                    {
                        // Parsing ignores case, so "all" and "All" both match; text that names no
                        // member makes Enum.Parse throw and stops the load.
                        _importGroupMode = (ActiveDirectoryImportMode) Enum.Parse(typeof (ActiveDirectoryImportMode),
                            tmp, true);
                    }
                }
                if (node.Attributes != null)
                {
                    XmlHelper.ReadAttribute(out tmp, node.Attributes["importUserMode"]);
                    if (string.IsNullOrEmpty(tmp))
                    {
                        _importUserMode = ActiveDirectoryImportMode.All;
                    }
                    else
                    {
                        _importUserMode = (ActiveDirectoryImportMode) Enum.Parse(typeof (ActiveDirectoryImportMode),
                            tmp, true);
                    }
                }
            }

            // Cleared first so that loading into an instance that already has GUIDs replaces them
            // instead of adding to them.
            _selectedGroupIDs.Clear();
            var groupNode = node.SelectNodes("groupIDsToImport/groupIDToImport");
            if (groupNode != null)
            {
                foreach (XmlNode n in groupNode)
                {
                    if (n.Attributes != null)
                    {
                        Guid groupID;
                        XmlHelper.ReadAttribute(out groupID, n.Attributes["groupID"]);
                        // Empty GUIDs are dropped, so they never reach the selection lists.
                        if (groupID != Guid.Empty)
                        {
                            _selectedGroupIDs.Add(groupID);
                        }
                    }
                }
            }

            _selectedUserIDs.Clear();
            var userNode = node.SelectNodes("userIDsToImport/userIDToImport");
            if (userNode != null)
            {
                foreach (XmlNode n in userNode)
                {
                    if (n.Attributes != null)
                    {
                        Guid userID;
                        XmlHelper.ReadAttribute(out userID, n.Attributes["userID"]);
                        if (userID != Guid.Empty)
                        {
                            _selectedUserIDs.Add(userID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes onto an element created by the collection; the collection calls this once per
        /// configuration, in list order.
        /// </summary>
        internal void Store(XmlElement rootElement)
        {
            var xml = rootElement.OwnerDocument;

            rootElement.SetAttribute("name", _name);
            rootElement.SetAttribute("uniqueID", _uniqueID.ToString());
            rootElement.SetAttribute("ldapServer", _ldapServer);
            rootElement.SetAttribute("ldapBaseDN", _ldapBaseDn);
            rootElement.SetAttribute("ldapUserName", _ldapUserName);
            // Writes the stored form held in the field, which Load puts back into the same field
            // unchanged.
            rootElement.SetAttribute("ldapPassword", _ldapPassword);
            rootElement.SetAttribute("loginDomainName", _loginDomainName);
            rootElement.SetAttribute("deactivateNotFoundUsers",
                _deactivateNotFoundUsers.ToString(CultureInfo.InvariantCulture));
            rootElement.SetAttribute("disconnectUsersFromNonMemberGroups",
                _disconnectUsersFromNonMemberGroups.ToString(CultureInfo.InvariantCulture));
            rootElement.SetAttribute("connectUsersWithGroups",
                _connectUsersWithGroups.ToString(CultureInfo.InvariantCulture));
            // Writes member names from ToString, which the case-insensitive Enum.Parse in Load
            // reads back.
            rootElement.SetAttribute("importGroupMode", _importGroupMode.ToString());
            rootElement.SetAttribute("importUserMode", _importUserMode.ToString());

            // An empty selection writes no child element; Load then finds no nodes and also leaves
            // the list empty.
            if (_selectedGroupIDs.Count > 0)
            {
                var groupIDsToImportElem = xml.CreateElement("groupIDsToImport");
                rootElement.AppendChild(groupIDsToImportElem);
                foreach (var guid in _selectedGroupIDs)
                {
                    var groupIDToImportElem = xml.CreateElement("groupIDToImport");
                    groupIDsToImportElem.AppendChild(groupIDToImportElem);
                    groupIDToImportElem.SetAttribute("groupID", guid.ToString());
                }
            }
            if (_selectedUserIDs.Count > 0)
            {
                var userIDsToImportElem = xml.CreateElement("userIDsToImport");
                rootElement.AppendChild(userIDsToImportElem);
                foreach (var guid in _selectedUserIDs)
                {
                    var userIDToImportElem = xml.CreateElement("userIDToImport");
                    userIDsToImportElem.AppendChild(userIDToImportElem);
                    userIDToImportElem.SetAttribute("userID", guid.ToString());
                }
            }
        }

        /// <summary>
        /// Copies every field from source; only Clone calls it, on a freshly built instance.
        /// </summary>
        void copyFrom(ActiveDirectoryImportConfiguration source)
        {
            _name = source._name;
            // The ID is copied, not regenerated, so both instances have the same UniqueID.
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
            // Elements are copied into this instance's own lists, so later edits to either
            // selection do not affect the other.
            _selectedGroupIDs.Clear();
            _selectedGroupIDs.AddRange(source._selectedGroupIDs);
            _selectedUserIDs.Clear();
            _selectedUserIDs.AddRange(source._selectedUserIDs);
            OwningCollection = source.OwningCollection;
        }
    }
}
