using System;
using System.Data.Common;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Configurations;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Sql;
using Zeta.EnterpriseLibrary.ExceptionHandling;
using Zeta.EnterpriseLibrary.Windows;
using Zeta.EnterpriseLibrary.Windows.Actions;
using Zeta.EnterpriseLibrary.Windows.Gui.Drawing;
using Zeta.EnterpriseLibrary.Windows.Gui.Extension;
using Zeta.EnterpriseLibrary.Xml;
using NorvoFen.RuntimeBusinessLogic.Code.Diagnostics;
using Zeta.EnterpriseLibrary.Windows.Sql;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.DataViews;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.PresentationViews;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Templates;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.StaticFiles;
using NorvoFen.RuntimeBusinessLogic.Code.Data.Sql.GenericSqlProvider;
using NorvoFen.RuntimeBusinessLogic.Code.Data.Sql.GenericSqlProvider.SqlValueConversion;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ListVariables;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Code.VariableProviders.Conversion;
using NorvoFen.RuntimeBusinessLogic.Code.Data.Conversion;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.SuggestionListImportProviders;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.GuiExtension.Inheritance.PropertyGrid;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.Chapters;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.ExternFactories;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.Articles;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.FileSystems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ListVariables.CodeProvider;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ListVariables.CodeProvider.ExtendedCodeProvider;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ListVariables.Variables;
using NorvoFen.RuntimeBusinessLogic.Code.Editor.ProducerScript;
using NorvoFen.RuntimeBusinessLogic.Code.Editor.ProducerBrowser;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Templates.SideMenus;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Templates.LayoutFormulas;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.ExpressionTemplates;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FelementDefinitions;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.PropertyGridProviders;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FelementDefinitions.FelementInternalTypes;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FelementDefinitions.ListFelements;
using NorvoFen.RuntimeBusinessLogic.Code.GuiExtension.Wrappers.PropertyGridWrappers;
using NorvoFen.RuntimeBusinessLogic.Code.GuiExtension.UiMargins;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
    #region WebProjectFolder

    /// <summary>
    /// This class represents the root node of a ProducerPage
    /// tree
    /// </summary>
    [ComVisible(true)]
    public class WebProjectFolder
        : WebPage, ICloneable, IScriptObject
    {
        private string _badUrlAddress;
        private string _badUrlTarget;


        #region Internals

        /// <summary>
        /// internally used constructor
        /// sets the type to <see cref="PageType.ProjectFolder"/>
        /// </summary>
        ///
        /// <param name="webPageManager">the <see cref="WebPageManager"/> which manages all pages of
        /// this <see cref="WebPageManager"/></param>
        internal WebProjectFolder(WebPageManager webPageManager)
            : base(webPageManager)
        {
            // The type is fixed here rather than read from XML, so a project folder stays a
            // project folder even before LoadValues runs.
            _type = PageType.ProjectFolder;
        }

        #endregion


        #region Overrides

        /// <summary>
        /// loads all specific information from the
        /// XML node
        /// </summary>
        ///
        /// <param name="root">the related XML node to load
        /// everything from</param>
        public override void LoadValues(XmlNode root)
        {
            // The base class reads the common page data first; the general element only adds the
            // two bad-URL report settings.
            base.LoadValues(root);
            XmlNode general = root.SelectSingleNode("general");
            // A project saved without a general element keeps whatever values the fields already
            // hold.
            if (general != null)
            {
                XmlHelper.ReadAttribute(
                    out _badUrlAddress, general.Attributes["BadUrlAddress"]);
                XmlHelper.ReadAttribute(
                    out _badUrlTarget, general.Attributes["BadUrlTarget"]);
            }
        }

        /// <summary>
        /// stores all specific information to the
        /// XML node
        /// </summary>
        ///
        /// <param name="root">the related XML node to save
        /// everything to</param>
        public override void StoreValues(XmlElement root)
        {
            // Settings are loaded before saving so that lazily loaded values are not written out
            // as their unloaded defaults.
            CheckLoadSettings();
            base.StoreValues(root);
            if (root != null)
            {
                // A new general element is appended on every call, so the caller is expected to
                // pass a fresh element.
                XmlElement general = root.OwnerDocument.CreateElement("general");
                root.AppendChild(general);

                general.SetAttribute("BadUrlAddress", _badUrlAddress);
                general.SetAttribute("BadUrlTarget", _badUrlTarget);
            }
        }

        #endregion
        #region WebPage Members

        /// <summary>
        /// Returns the folder which contains the current folder
        /// or the folder itselft.
        /// </summary>
        public override WebProjectFolder ProjectFolder
        {
            // The root node is its own project folder, which ends the upward search that other
            // pages perform.
            get { return this; }
        }

        /// <summary>
        /// returns the statistical Information about a project
        /// </summary>
        public WebProjectFolderStatistics Statistics
        {
            // A new statistics object is created on each access, so callers that need it more than
            // once should keep the reference.
            get { return new WebProjectFolderStatistics(this); }
        }

        /// <summary>
        /// Returns the name of the containing <see cref="WebProjectFolder"/> or if the
        /// page 'is' a project the name of the project
        /// </summary>
        public override string ProjectFolderName
        {
            get
            {
                // For the root node, the project folder name is simply the node's own name.
                return Name;
            }
        }

        /// <summary>
        /// Indicates whether the current element represents
        /// the project folder or not
        /// </summary>
        public override bool IsProjectFolder
        {
            get { return true; }
        }

        /// <summary>
        /// Indicates whether the current element represents
        /// a page or not
        /// </summary>
        public override bool IsPage
        {
            get { return false; }
        }


        /// <summary>
        /// Indicates when the project was modified recently to BUILD
        /// </summary>
        public bool BuildStateModified
        {
            // Setting true stamps ModifyDate and setting false stamps BuildDate; both use the
            // current time, so the getter flips to match the value just set.
            set
            {
                if (value)
                {
                    ModifyDate = DateTime.Now;
                }
                else
                {
                    BuildDate = DateTime.Now;
                }
            }
            get
            {
                // The project counts as modified when its last change is newer than its last full
                // build. For example, a 10:05 modify after a 10:00 build gives true.
                return ModifyDate > BuildDate;
            }
        }

        #endregion
        #region Dynamic Settings

        /// <summary>
        /// ModifyDate of the current page
        /// </summary>
        public override DateTime ModifyDate
        {
            get
            {
                // Values are kept in the project's dynamic settings under a key that ends in this
                // folder's ID, so each project folder has its own dates. These dates are not
                // written to the page XML.
                return ConvertHelper.ToDateTime(
                    WebProject.Settings.DynamicSettings["ModifyDate_ProjectFolder_" + ID]);
            }

            set
            {
                // The key prefix must match the one the getter reads, or the value will not come
                // back.
                WebProject.Settings.DynamicSettings["ModifyDate_ProjectFolder_" + ID] = value;
            }
        }

        /// <summary>
        /// date when the FULL set of pages of the complete project was build
        /// </summary>
        public DateTime BuildDate
        {
            get
            {
                // The key prefix differs from ModifyDate and PublishDate, so the three dates never
                // overwrite each other.
                return ConvertHelper.ToDateTime(
                    WebProject.Settings.DynamicSettings["BuildDate_ProjectFolder_" + ID]);
            }
            set
            {
                WebProject.Settings.DynamicSettings["BuildDate_ProjectFolder_" + ID] = value;
            }

        }

        /// <summary>
        /// date when the project was published
        /// </summary>
        public DateTime PublishDate
        {
            get
            {
                return ConvertHelper.ToDateTime(
                    WebProject.Settings.DynamicSettings["PublishDate_ProjectFolder_" + ID]);
            }
            set
            {
                WebProject.Settings.DynamicSettings["PublishDate_ProjectFolder_" + ID] = value;
            }

        }

        #endregion

        #region Project Settings

        /// <summary>
        /// address to the default target for URLs in bad URLs report
        /// </summary>
        public string BadUrlAddress
        {
            get
            {
                // The getter and setter both load settings first, so a later lazy load cannot
                // overwrite a value that was just assigned.
                CheckLoadSettings();
                return _badUrlAddress;
            }
            set
            {
                CheckLoadSettings();
                _badUrlAddress = value;
            }
        }

        /// <summary>
        /// default target for URLs in bad URLs report
        /// </summary>
        public string BadUrlTarget
        {
            get
            {
                // As with BadUrlAddress, settings are loaded before the field is read or written.
                CheckLoadSettings();
                return _badUrlTarget;
            }
            set
            {
                CheckLoadSettings();
                _badUrlTarget = value;
            }
        }


        #endregion

        #region IDBObject Members

        /// <summary>
        /// copies all information from the given <see paramref="source" /> to the
        /// current object
        /// </summary>
        /// <param name="source">The source from where the data
        /// has to be copied</param>
        public override void CopyFrom(DBObjectBase source)
        {
            base.CopyFrom(source);
            // When copying from itself, only the base copy runs, and the fields are left as they
            // are.
            if (!ReferenceEquals(this, source))
            {
                WebProjectFolder webProjectFolder = source as WebProjectFolder;
                // A source that is not a project folder copies only the base data, and the bad-URL
                // settings stay unchanged.
                if (webProjectFolder != null)
                {
                    _badUrlAddress = webProjectFolder._badUrlAddress;
                    _badUrlTarget = webProjectFolder._badUrlTarget;
                }
            }


        }

        /// <summary>
        /// Creates a copy of this object
        /// </summary>
        public override object Clone()
        {
            // The clone shares the same page manager and then copies all values, including the
            // bad-URL settings, through CopyFrom.
            WebProjectFolder retval = new WebProjectFolder(PageManager);
            retval.CopyFrom(this);
            return retval;
        }

        /// <summary>
        /// Gets/Sets the name (for scripts) of the current entity
        /// </summary>
        public override string NameForScript
        {
            get
            {
                // Scripts always refer to the root node by this fixed name, whatever the project
                // is called.
                return "CurrentProjectFolder";
            }
        }

        /// <summary>
        /// Gets/Sets the secondary name (for scripts) of the current entity
        /// </summary>
        public override string AlternativeNameForScript
        {
            get
            {
                // The alternative name is the same as the primary name, so both script names
                // resolve to the project folder.
                return NameForScript;
            }
        }

        #endregion

    }
    #endregion
}
