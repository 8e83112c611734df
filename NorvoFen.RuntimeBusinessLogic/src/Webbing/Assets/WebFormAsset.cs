/*
 * Represents a web form asset: its action script, success and error pages with their link targets
 * and nofollow flags, a recipient e-mail, a subject and a grid template. Load and Store move most
 * settings through named DataRow columns. The field elements and both nofollow flags are packed
 * instead into one XML string in the FormFieldValues column. Load reads the columns and then
 * rebuilds the elements from that XML; Store writes the columns and regenerates the XML, which
 * also renumbers element positions. CopyFrom copies the elements deeply through their own Clone
 * and attaches each copy to the new form, which is how Clone yields an independent duplicate.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.EnterpriseLibrary.Tools;
using ZetaHtmlTidy;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
    public class WebFormAsset : WebAsset, ICloneableExtended
    {
        #region Variables

        /// <summary>
        /// The form's field elements. AddElement and XML loading sort them by the elements' own
        /// comparison; CopyFrom replaces the list with a new one.
        /// </summary>
        private List<WebFormAssetElement> _elements = new List<WebFormAssetElement>();

        private string _actionUrl;

        private string _successPageUrl;
        private string _errorPageUrl;

        private string _successPageUrlTarget;
        /// <summary>
        /// Neither nofollow flag has a column of its own. Both travel as attributes on the root of
        /// the FormFieldValues XML.
        /// </summary>
        private bool _successPageUrlNoFollow;

        private string _errorPageUrlTarget;
        private bool _errorPageUrlNoFollow;

        private string _emailAddress;
        private string _emailSubject;

        private string _gridTemplateName;

        #endregion

        #region Constructors

        public WebFormAsset(WebProject webProject)
            : base(AssetType.Form, webProject)
        {
        }

        #endregion

        #region Overriden

        public override string ToString()
        {
            return Name;
        }

        #endregion

        #region Properties

        public MemoryStreamImageHolder LargeImage
        {
            get { return new MemoryStreamImageHolder(AssetResources.Img_FormBlue32); }
        }

        public MemoryStreamImageHolder SmallImage
        {
            get { return new MemoryStreamImageHolder(AssetResources.Img_FormBlue16); }
        }

        #endregion

        #region Overriden

        /// <summary>
        /// Reading returns EMailSubject, while writing goes to the base name, so the two values are
        /// independent. Validate's name check therefore tests the subject.
        /// </summary>
        public override string Name
        {
            get { return EMailSubject; }
            set { base.Name = value; }
        }

        #endregion

        #region Overrides of WebAsset

        /// <summary>
        /// The base load runs first so that Type is filled in. A row for any other asset type is
        /// rejected with a plain Exception before any form column is read.
        /// </summary>
        public override void Load(DataRow row)
        {
            base.Load(row);

            if (Type != AssetType.Form)
            {
                throw new Exception();
            }

            DBHelper.ReadField(out _actionUrl, row["FormActionUrl"]);

            DBHelper.ReadField(out _successPageUrl, row["FormSuccessUrl"]);
            DBHelper.ReadField(out _errorPageUrl, row["FormErrorUrl"]);

            DBHelper.ReadField(out _successPageUrlTarget, row["FormSuccessUrlTarget"]);
            DBHelper.ReadField(out _errorPageUrlTarget, row["FormErrorUrlTarget"]);

            DBHelper.ReadField(out _emailAddress, row["FormEMail"]);
            DBHelper.ReadField(out _emailSubject, row["FormSubject"]);

            DBHelper.ReadField(out _gridTemplateName, row["FormGridTemplate"]);

            string s;
            // FormFieldValues holds the XML written by storeFieldDefinitionValues. Parsing it
            // replaces the element list and both nofollow flags, unless the value is empty.
            DBHelper.ReadField(out s, row["FormFieldValues"]);

            loadFieldDefinitionValues(s);
        }

        /// <summary>
        /// storeFieldDefinitionValues also rewrites each element's OrderPosition, so storing
        /// changes the in-memory elements as well as the row.
        /// </summary>
        protected override void Store(DataRow row, OutputInformation outputInformation)
        {
            base.Store(row, outputInformation);

            row["FormActionUrl"] = DBHelper.WriteField(_actionUrl);

            row["FormSuccessUrl"] = DBHelper.WriteField(_successPageUrl);
            row["FormErrorUrl"] = DBHelper.WriteField(_errorPageUrl);

            row["FormSuccessUrlTarget"] = DBHelper.WriteField(_successPageUrlTarget);
            row["FormErrorUrlTarget"] = DBHelper.WriteField(_errorPageUrlTarget);

            row["FormEMail"] = DBHelper.WriteField(_emailAddress);
            row["FormSubject"] = DBHelper.WriteField(_emailSubject);

            row["FormGridTemplate"] = DBHelper.WriteField(_gridTemplateName);

            row["FormFieldValues"] = DBHelper.WriteField(storeFieldDefinitionValues());
        }

        /// <summary>
        /// On a read-only project the call does nothing and reports nothing. Otherwise the
        /// dependency check runs before the base delete.
        /// </summary>
        public override void Delete(OutputInformation outputInformation)
        {
            if (WebProject.IsReadOnly == false)
            {
                WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete,
                                                               outputInformation);
                base.Delete(outputInformation);
            }
        }

        /// <summary>
        /// The checks run in a fixed order and the first failure throws, so a form that is missing
        /// several values reports only the earliest one.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            if (string.IsNullOrEmpty(Name))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_EnterANameForTheForm);
            }
            if (string.IsNullOrEmpty(EMailAddress))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_EnterAnEmailAddress);
            }
            if (string.IsNullOrEmpty(SuccessPageUrl))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_EnterASuccessURL);
            }
            if (string.IsNullOrEmpty(ErrorPageUrl))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_EnterAnErrorURL);
            }
            if (string.IsNullOrEmpty(ActionUrl))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_EnterAScript);
            }
            if (string.IsNullOrEmpty(GridTemplateName))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_SelectATemplate);
            }
        }

        #endregion

        #region Management

        /// <summary>
        /// The list is re-sorted after every add so that Elements stays ordered. Duplicates are not
        /// checked.
        /// </summary>
        public void AddElement(WebFormAssetElement element)
        {
            _elements.Add(element);
            _elements.Sort();
        }

        /// <summary>
        /// Matches by ID, not by reference, so a different instance with the same ID removes the
        /// stored one. Only the first match is removed, and an ID that is not found leaves the list
        /// unchanged.
        /// </summary>
        public void DeleteElement(WebFormAssetElement element)
        {
            WebFormAssetElement el = null;

            foreach (WebFormAssetElement a in _elements)
            {
                if (a.ID == element.ID)
                {
                    el = a;
                    break;
                }
            }
            if (el != null)
            {
                _elements.Remove(el);
            }
        }

        #endregion

        #region Properties

        public string ActionUrl
        {
            get
            {
                return _actionUrl;
            }

            set
            {
                _actionUrl = value;
            }
        }

        public string SuccessPageUrl
        {
            get
            {
                return _successPageUrl;
            }

            set
            {
                _successPageUrl = value;
            }
        }

        public string ErrorPageUrl
        {
            get
            {
                return _errorPageUrl;
            }

            set
            {
                _errorPageUrl = value;
            }
        }

        public string SuccessPageUrlTarget
        {
            get
            {
                return _successPageUrlTarget;
            }

            set
            {
                _successPageUrlTarget = value;
            }
        }

        public bool SuccessPageUrlNoFollow
        {
            get
            {
                return _successPageUrlNoFollow;
            }

            set
            {
                _successPageUrlNoFollow = value;
            }
        }

        public string ErrorPageUrlTarget
        {
            get
            {
                return _errorPageUrlTarget;
            }

            set
            {
                _errorPageUrlTarget = value;
            }
        }

        public bool ErrorPageUrlNoFollow
        {
            get
            {
                return _errorPageUrlNoFollow;
            }

            set
            {
                _errorPageUrlNoFollow = value;
            }
        }

        public string EMailAddress
        {
            get
            {
                return _emailAddress;
            }

            set
            {
                _emailAddress = value;
            }
        }

        /// <summary>
        /// The address is trimmed before it is encrypted. A null or empty address gives
        /// string.Empty instead of an encrypted empty value.
        /// </summary>
        public string EncryptedEMailAddress
        {
            get
            {
                if (!string.IsNullOrEmpty(_emailAddress))
                {
                    return StringHelper.EncryptString(_emailAddress.Trim());
                }
                return string.Empty;
            }
        }

        public string EMailSubject
        {
            get
            {
                return _emailSubject;
            }

            set
            {
                _emailSubject = value;
            }
        }

        /// <summary>
        /// Returns the internal list itself, not a copy, so later changes to the form show through
        /// an enumeration already handed out.
        /// </summary>
        public IEnumerable<WebFormAssetElement> Elements
        {
            get { return _elements; }
        }

        #endregion

        #region Properties

        public string GridTemplateName
        {
            get
            {
                return _gridTemplateName;
            }

            set
            {
                _gridTemplateName = value;
            }
        }

        #endregion

        #region Overriden

        public override string VisualPath
        {
            get { return CategoryName; }
        }

        #endregion

        #region Private

        /// <summary>
        /// Null or empty input leaves the current elements and flags untouched. Otherwise invalid
        /// XML characters are stripped and the text is parsed. The list is cleared only after
        /// parsing succeeds, so malformed XML throws and leaves the old elements in place. The
        /// flags come from attributes on the root fields node. Each field child becomes an element
        /// owned by this form, and the list is sorted at the end. For example, a fields root with
        /// two field children yields two elements.
        /// </summary>
        private void loadFieldDefinitionValues(string values)
        {
            if (!string.IsNullOrEmpty(values))
            {
                XmlDocument xmlDocument = XmlHelper.CreateDocument();

                xmlDocument.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));

                _elements.Clear();

                XmlNode fieldsNode = xmlDocument.SelectSingleNode("/fields");
                if ((fieldsNode != null) && (fieldsNode.Attributes != null))
                {
                    XmlHelper.ReadAttribute(out _successPageUrlNoFollow, fieldsNode.Attributes["SuccessPageUrlNoFollow"]);
                    XmlHelper.ReadAttribute(out _errorPageUrlNoFollow, fieldsNode.Attributes["ErrorPageUrlNoFollow"]);
                }

                XmlNodeList listField = xmlDocument.SelectNodes("/fields/field");
                if (listField != null)
                {
                    foreach (XmlNode f in listField)
                    {
                        WebFormAssetElement e = new WebFormAssetElement(this);
                        e.LoadValues(f);
                        _elements.Add(e);
                    }
                }

                _elements.Sort();
            }
        }

        /// <summary>
        /// Returns the recipient address as the form's summary text.
        /// </summary>
        public string SummaryIntelligent
        {
            get { return EMailAddress; }
        }

        #region Private

        /// <summary>
        /// Builds a fields root carrying both flags as invariant "True" or "False" strings, with
        /// one field child per element. The elements are first sorted by OrderPosition, not by
        /// their default comparison. Positions are then rewritten as 0, 1, 2…, so gaps close:
        /// positions 3, 7 and 10 become 0, 1 and 2. The sort is not stable, so elements with equal
        /// positions may come out in either order.
        /// </summary>
        private string storeFieldDefinitionValues()
        {
            XmlDocument doc = XmlHelper.CreateDocument();

            XmlElement fieldsNode = doc.CreateElement("fields");
            doc.AppendChild(fieldsNode);

            fieldsNode.SetAttribute("SuccessPageUrlNoFollow", _successPageUrlNoFollow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            fieldsNode.SetAttribute("ErrorPageUrlNoFollow", _errorPageUrlNoFollow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            
            _elements.Sort(delegate(WebFormAssetElement a, WebFormAssetElement b)
                                {
                                    return a.OrderPosition.CompareTo(b.OrderPosition);
                                }
                          );
            int p = 0;
            foreach (WebFormAssetElement a in _elements)
            {
                a.OrderPosition = p;

                XmlElement fieldNode = doc.CreateElement("field");
                a.StoreValues(fieldNode);
                fieldsNode.AppendChild(fieldNode);
                p++;
            }

            return doc.OuterXml;
        }

        #endregion

        #region  ICloneable

        /// <summary>
        /// Creates a form in the same project and fills it through CopyFrom, so the clone gets
        /// copied elements rather than shared ones.
        /// </summary>
        public object Clone(OutputInformation outputInformation)
        {
            WebFormAsset result = new WebFormAsset(WebProject);
            result.CopyFrom(this, outputInformation);

            return result;
        }

        #endregion

        #endregion

        #region Overriden

        /// <summary>
        /// The base fields are copied first. The self-copy guard matters: without it, replacing
        /// _elements would empty the very list being enumerated and lose every element. A source
        /// that is not a WebFormAsset contributes only its base fields.
        /// </summary>
        public override void CopyFrom(WebObjectBase source, OutputInformation outputInformation)
        {
            base.CopyFrom(source, outputInformation);

            if (this != source)
            {
                WebFormAsset webFormAsset = source as WebFormAsset;
                if (webFormAsset != null)
                {
                    _actionUrl = webFormAsset._actionUrl;

                    _successPageUrl = webFormAsset._successPageUrl;
                    _errorPageUrl = webFormAsset._errorPageUrl;

                    _successPageUrlTarget = webFormAsset._successPageUrlTarget;
                    _successPageUrlNoFollow = webFormAsset._successPageUrlNoFollow;
                    _errorPageUrlTarget = webFormAsset._errorPageUrlTarget;
                    _errorPageUrlNoFollow = webFormAsset._errorPageUrlNoFollow;

                    _emailAddress = webFormAsset._emailAddress;
                    _emailSubject = webFormAsset._emailSubject;

                    _gridTemplateName = webFormAsset._gridTemplateName;

                    // A new list, so the source's elements are never shared or altered.
                    _elements = new List<WebFormAssetElement>();

                    foreach (WebFormAssetElement sourceFormElement in webFormAsset._elements)
                    {
                        // Clones that are not WebFormAssetElement instances are skipped. Every
                        // accepted clone is re-pointed at this form, so it no longer refers to the
                        // source.
                        object clone = sourceFormElement.Clone(outputInformation);
                        WebFormAssetElement targetFormElement = clone as WebFormAssetElement;
                        if (targetFormElement != null)
                        {
                            targetFormElement.Form = this;
                            _elements.Add(targetFormElement);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
