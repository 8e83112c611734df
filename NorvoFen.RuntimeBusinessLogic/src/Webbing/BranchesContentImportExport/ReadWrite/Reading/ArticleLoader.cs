/*
 * Turns one article XML element into an ArticleModel for the branch content import. Scalar
 * properties come from attributes of the element and are converted to dates, booleans, an enum and
 * an integer where the model needs them. The excerpt is the text of a child element instead.
 * Free-form values and dynamic settings are gathered as name and text pairs from value child
 * elements. Each call builds a fresh model from the given node alone, so articles can be loaded
 * one element at a time in any order.
 */
using System.Globalization;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading
{
    static class ArticleLoader
    {
        /// <summary>
        /// The node must not be null, because SelectNodes is called on it directly further down.
        /// Every call returns a new model, and nothing is cached, so loading the same element twice
        /// yields two separate models with equal values.
        /// </summary>
        public static ArticleModel LoadArticle(XmlNode articleNode, ArticleLoaderInformation information)
        {
            // The invariant culture is passed to every date, boolean and integer conversion here,
            // so the conversion is not left to the current thread culture. The enum conversion for
            // EditorType takes no culture.
            CultureInfo culture = CultureInfo.InvariantCulture;

            // All scalar properties are set in one initializer before the two pair sequences are
            // attached below.
            ArticleModel article = new ArticleModel()
                                       {
                                           Name = ReadWriteHelper.ReadAttribute(articleNode, "name"),
                                           ActiveBegin =
                                               ConvertHelper.ToDateTime(ReadWriteHelper.ReadAttribute(articleNode,
                                                                                                      "activeBegin"),
                                                                        culture),
                                           ActiveEnd =
                                               ConvertHelper.ToDateTime(ReadWriteHelper.ReadAttribute(articleNode,
                                                                                                      "activeEnd"),
                                                                        culture),
                                           AlwaysBuild =
                                               ConvertHelper.ToBoolean(ReadWriteHelper.ReadAttribute(articleNode,
                                                                                                     "alwaysBuild"),
                                                                       culture),
                                           AreaName =
                                               ReadWriteHelper.ReadAttribute(articleNode,
                                                                             "areaName"),
                                           IsActive =
                                               ConvertHelper.ToBoolean(ReadWriteHelper.ReadAttribute(articleNode,
                                                                                                     "isActive"),
                                                                       culture),
                                           ObjectID =
                                               ReadWriteHelper.ReadAttribute(articleNode,
                                                                             "objectID"),
                                           RssFlag =
                                               ConvertHelper.ToBoolean(ReadWriteHelper.ReadAttribute(articleNode,
                                                                                                     "rssFlag"),
                                                                       culture),
                                           StyleName =
                                               ReadWriteHelper.ReadAttribute(articleNode,
                                                                             "styleName"),
                                           EditorType =
                                               ConvertHelper.ToEnum<ArticleEditorType>(ReadWriteHelper.ReadAttribute(articleNode,
                                                                          "editorType")),
                                           OrderPosition =
                                               ConvertHelper.ToInt32(ReadWriteHelper.ReadAttribute(articleNode,
                                                                                                   "orderPosition"),
                                                                     culture),
                                           Excerpt =
                                               ReadWriteHelper.ReadChildNode(articleNode, "excerpt"),
                                           ItemTemplateName =
                                               ReadWriteHelper.ReadAttribute(articleNode,
                                                                             "itemTemplateName"),
                                           TargetArticleObjectID =
                                               ReadWriteHelper.ReadAttribute(articleNode,
                                                                             "targetArticleObjectID"),
                                           WasCopiedFromArticleObjectID =
                                               ReadWriteHelper.ReadAttribute(articleNode,
                                                                             "wasCopiedFromArticleObjectID")
                                       };

            // The Select is a deferred LINQ query. The name attribute and inner text of each value
            // child are read when the sequence is enumerated, and again on every later
            // enumeration, not during this call. If SelectNodes returns null, the property is null
            // rather than empty. Example: <value name="color">red</value> yields the pair
            // ("color", "red").
            article.Values = articleNode.SelectNodes("value")?.Cast<XmlNode>().Select(
                node => new global::System.Tuple<string, string>(ReadWriteHelper.ReadAttribute(node, "name"),
                                                                 node.InnerText));

            // This uses the same deferred name and text projection, but it matches only value
            // elements nested under a dynamicSettings child. Value elements sitting directly under
            // the article go to Values instead, so the two sequences never share a node.
            article.DynamicSettings =
                articleNode.SelectNodes("dynamicSettings/value")?.Cast<XmlNode>().Select(
                    node => new global::System.Tuple<string, string>(ReadWriteHelper.ReadAttribute(node, "name"),
                                                                     node.InnerText));

            //
            // Hinweis: das Laden der Paragraphen laeuft spaeter im ArticlesImporter ab!!
            //

            return article;
        }
    }
}
