/*
 * Form asset that keeps its submission settings (action, success and error URLs with targets,
 * e-mail address and subject, grid template) and an ordered list of field elements. Load and Store
 * map the settings to DataRow columns and serialise the elements as a "fields/field" XML document
 * in FormFieldValues. Store renumbers the elements' OrderPosition from zero in sorted order, so
 * stored positions are always contiguous. CopyFrom and Clone deep-copy the elements and point each
 * copy at the new form.
 */
using System;
using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using System.Data;
using Zeta.EnterpriseLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Properties;
using System.Xml;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Template;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
    /// <summary>
    /// Unversioned, workflow-free asset whose elements belong to this form through their Form
    /// reference.
    /// </summary>
    public class WebFormAsset : WebAssetWithoutWorkflow, ICloneable
    {
        #region private variables

        private string _actionUrl;
        private string _successPageUrl;
        private string _errorPageUrl;
        private string _successPageUrlTarget;
        private string _errorPageUrlTarget;
        private string _emailAddress;
        private string _emailSubject;
        /// <summary>
        /// Starts empty so a form never loaded from a row still has a usable list.
        /// </summary>
        private List<WebFormAssetElement> _elements = new List<WebFormAssetElement>();

        private string _gridTemplateName;

        #endregion

        public WebFormAsset(WebProject webProject)
            : base(AssetType.Form, webProject)
        {
            // Forms carry unversioned version information.
            SetVersionInfo(new WebVersionInformation(webProject, AssociatedVersionType.UnversionedAsset));
        }

        public override void Load(DataRow row)
        {
            base.Load(row);

            DBHelper.ReadField(out _actionUrl, row["FormActionUrl"]);
            DBHelper.ReadField(out _successPageUrl, row["FormSuccessUrl"]);
            DBHelper.ReadField(out _errorPageUrl, row["FormErrorUrl"]);
            DBHelper.ReadField(out _successPageUrlTarget, row["FormSuccessUrlTarget"]);
            DBHelper.ReadField(out _errorPageUrlTarget, row["FormErrorUrlTarget"]);
            DBHelper.ReadField(out _emailAddress, row["FormEMail"]);
            DBHelper.ReadField(out _emailSubject, row["FormSubject"]);
            DBHelper.ReadField(out _gridTemplateName, row["FormGridTemplate"]);

            string elementXmlText;
            DBHelper.ReadField(out elementXmlText, row["FormFieldValues"]);
            // The element list is replaced only when the column holds text; a null or empty value
            // leaves the current elements as they are.
            this.LoadFieldDefinitionValues(elementXmlText);
        }

        public override void Store(DataRow row)
        {
            base.Store(row);

            row["FormActionUrl"] = DBHelper.WriteField(this._actionUrl);
            row["FormSuccessUrl"] = DBHelper.WriteField(this._successPageUrl);
            row["FormErrorUrl"] = DBHelper.WriteField(this._errorPageUrl);
            row["FormSuccessUrlTarget"] = DBHelper.WriteField(this._successPageUrlTarget);
            row["FormErrorUrlTarget"] = DBHelper.WriteField(this._errorPageUrlTarget);
            row["FormEMail"] = DBHelper.WriteField(this._emailAddress);
            row["FormSubject"] = DBHelper.WriteField(this._emailSubject);
            row["FormGridTemplate"] = DBHelper.WriteField(this._gridTemplateName);

            // Serialising also re-sorts the in-memory elements and rewrites their OrderPosition
            // values, so storing changes the elements themselves.
            row["FormFieldValues"] = DBHelper.WriteField(this.StoreFieldDefinitionValues());
        }

        public override void Delete()
        {
            // Dependencies are checked before the base delete runs, so that check runs before
            // anything is removed.
            this.WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, this.VersioningVersion);
            base.Delete();
        }

        /// <summary>
        /// Checks run in a fixed order and the first missing value throws, so only one message is
        /// shown at a time: name, e-mail, success URL, error URL, action URL, then grid template.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            if (string.IsNullOrEmpty(Name))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_EnterANameForTheForm);
            }

            if (string.IsNullOrEmpty(this.EMailAddress))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_EnterAnEmailAddress);
            }

            if (string.IsNullOrEmpty(this.SuccessPageUrl))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_EnterASuccessURL);
            }

            if (string.IsNullOrEmpty(this.ErrorPageUrl))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_EnterAnErrorURL);
            }

            if (string.IsNullOrEmpty(this.ActionUrl))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_EnterAScript);
            }

            if (string.IsNullOrEmpty(this.GridTemplateName))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_SelectATemplate);
            }
        }

        #region public properties

        public string ActionUrl
        {
            get { return this._actionUrl; }
            set { this._actionUrl = value; }
        }

        public string SuccessPageUrl
        {
            get { return this._successPageUrl; }
            set { this._successPageUrl = value; }
        }

        public string ErrorPageUrl
        {
            get { return this._errorPageUrl; }
            set { this._errorPageUrl = value; }
        }

        public string SuccessPageUrlTarget
        {
            get { return this._successPageUrlTarget; }
            set { this._successPageUrlTarget = value; }
        }

        public string ErrorPageUrlTarget
        {
            get { return this._errorPageUrlTarget; }
            set { this._errorPageUrlTarget = value; }
        }


        public string EMailAddress
        {
            get { return this._emailAddress; }
            set { this._emailAddress = value; }
        }

        public string EMailSubject
        {
            get { return this._emailSubject; }
            set { this._emailSubject = value; }
        }

        /// <summary>
        /// Returns the live list; assigning a new list does not set the elements' Form reference.
        /// </summary>
        public List<WebFormAssetElement> Elements
        {
            get { return this._elements; }
            set { this._elements = value; }
        }

        public string GridTemplateName
        {
            get { return this._gridTemplateName; }
            set { this._gridTemplateName = value; }
        }

        /// <summary>
        /// Forms are shown under their category name.
        /// </summary>
        public override string VisualPath
        {
            get
            {
                return this.CategoryName;
            }
        }

        public override bool IsWorkflowEnabled
        {
            get
            {
                return false;
            }
        }
        #endregion

        public override void CopyFrom(DBObjectBase source)
        {
            base.CopyFrom(source);

            // Copying onto itself is skipped; otherwise the element list would be cleared and
            // rebuilt from itself.
            if (!ReferenceEquals(this, source))
            {
                WebFormAsset form = source as WebFormAsset;

                if (form != null)
                {
                    this._actionUrl = form._actionUrl;
                    this._successPageUrl = form._successPageUrl;
                    this._errorPageUrl = form._errorPageUrl;
                    this._successPageUrlTarget = form._successPageUrlTarget;
                    this._errorPageUrlTarget = form._errorPageUrlTarget;
                    this._emailAddress = form._emailAddress;
                    this._emailSubject = form._emailSubject;
                    this._gridTemplateName = form._gridTemplateName;

                    // Elements are cloned, not shared, and re-pointed at this form; a clone that
                    // is not a WebFormAssetElement is dropped.
                    this._elements = new List<WebFormAssetElement>();
                    foreach (WebFormAssetElement sourceElement in form._elements)
                    {
                        WebFormAssetElement element = sourceElement.Clone() as WebFormAssetElement;

                        if(element != null)
                        {
                            element.Form = this;

                            this._elements.Add(element);
                        }
                    }
                }
            }
        }

        private void LoadFieldDefinitionValues(string values)
        {
            if (!String.IsNullOrEmpty(values))
            {
                XmlDocument document = XmlHelper.CreateDocument();
                // The stored text is passed through CleanInvalidXmlCharacters before being parsed.
                document.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));

                this._elements.Clear();

                XmlNodeList nodeList = document.SelectNodes("/fields/field");
                foreach (XmlNode node in nodeList)
                {
                    WebFormAssetElement element = new WebFormAssetElement(this);
                    element.LoadValues(node);
                    this._elements.Add(element);
                }

                // Loading sorts with the elements' own comparison, whereas storing sorts by
                // OrderPosition.
                this._elements.Sort();
            }
        }

        private string StoreFieldDefinitionValues()
        {
            XmlDocument document = XmlHelper.CreateDocument();
            XmlElement rootNode = document.CreateElement("fields");
            document.AppendChild(rootNode);

            // Sorting by OrderPosition first lets the renumbering below close gaps. Example:
            // positions 5, 2, 9 become 0, 1, 2 in that order.
            this._elements.Sort(delegate(WebFormAssetElement a, WebFormAssetElement b)
            {
                return a.OrderPosition.CompareTo(b.OrderPosition);
            });

            int index = 0;

            foreach (WebFormAssetElement element in this._elements)
            {
                element.OrderPosition = index;

                XmlElement elementNode = document.CreateElement("field");
                element.StoreValues(elementNode);
                rootNode.AppendChild(elementNode);

                ++index;
            }

            return document.OuterXml;
        }


        /// <summary>
        /// Linear search; returns the first element with the ID, or null.
        /// </summary>
        public WebFormAssetElement GetElementByID(int theID)
        {
            foreach (WebFormAssetElement element in this._elements)
            {
                if (element.ID == theID)
                {
                    return element;
                }
            }

            return null;
        }

        /// <summary>
        /// The list is re-sorted after each addition.
        /// </summary>
        public void AddElement(WebFormAssetElement element)
        {
            this._elements.Add(element);
            this._elements.Sort();
        }

        /// <summary>
        /// Matches by ID, not by reference, so a separate instance with the same ID removes the
        /// stored element; only the first match is removed.
        /// </summary>
        public void DeleteElement(WebFormAssetElement element)
        {
            WebFormAssetElement theElement = null;

            foreach (WebFormAssetElement formElement in this._elements)
            {
                if (formElement.ID == element.ID)
                {
                    theElement = formElement;
                    break;
                }
            }

            if (theElement != null)
            {
                this._elements.Remove(theElement);
            }
        }

        #region ICloneable Members

        /// <summary>
        /// A new form in the same project receives a deep copy through CopyFrom.
        /// </summary>
        public object Clone()
        {
            WebFormAsset instance = new WebFormAsset(this.WebProject);
            instance.CopyFrom(this);

            return instance;
        }

        #endregion
    }
}
