/*
 * Gives an imported article group's XML fresh identifiers, changing the document in place. Each
 * pageItem objectID gets a new GUID. Each image objectID gets a new GUID, and any node value that
 * contains the old image ID string is rewritten to the new one. Each imageCategory name gets a new
 * GUID, and image categoryName attributes that point at the old name are updated to match.
 * AdjustObjectIDs runs the three passes in that order. The image and album passes each walk the
 * document twice, first building an old-to-new map and then applying it, so a reference that
 * appears before its defining node is still rewritten.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.ExportImport
{
    static class ArticleGroupImportOidRewriter
    {
        public static void AdjustObjectIDs(XmlDocument doc)
        {
            adjustArticleObjectIDs(doc);
            adjustImageObjectIDs(doc);
            adjustImageAlbumObjectIDs(doc);
        }

        private static void adjustArticleObjectIDs(XmlDocument doc)
        {
            // Adjust all occurances of article OIDs because the OID must be unique
            doc.IterateThroughAllNodes(node =>
            {
                if (NorvoFenXmlHelper.HasNameAndAttribute(node, "pageItem", "objectID"))
                {
                    if (node.Attributes != null)
                    {
                        // No old-to-new map is kept for article IDs, unlike the image and album
                        // passes.
                        var newObjectID = Guid.NewGuid().ToString();
                        node.Attributes["objectID"].Value = newObjectID;
                    }
                }
            });
        }

        private static void adjustImageObjectIDs(XmlDocument doc)
        {
            // Adjust all occurances of image OIDs in img tags of this container because OID is used
            // for assigning image records and image asset names to an article
            var oldToNew = new Dictionary<string, string>();
            doc.IterateThroughAllNodes(node =>
            {
                if (NorvoFenXmlHelper.HasNameAndAttribute(node, "image", "objectID"))
                {
                    if (node.Attributes != null)
                    {
                        var oldObjectID = node.Attributes["objectID"].Value;
                        var newObjectID = Guid.NewGuid().ToString();

                        node.Attributes["objectID"].Value = newObjectID;

                        // If two image nodes share an old ID, each gets its own new GUID. The map
                        // keeps the last one, so references are rewritten to that value.
                        oldToNew[oldObjectID] = newObjectID;
                    }
                }
            });
            doc.IterateThroughAllNodes(node =>
            {
                oldToNew.Keys.ForEach(oldOid =>
                {
                    // Each node's value is searched case-insensitively for every old ID, so this
                    // pass costs nodes times mapped IDs.
                    var searchText = WebHelper.BuildObjectIDString(oldOid, ObjectType.Image);
                    if (node.Value.ContainsNoCase(searchText))
                    {
                        var replaceText = WebHelper.BuildObjectIDString(oldToNew[oldOid], ObjectType.Image);
                        // The \b boundaries stop the ID string from matching inside a longer
                        // token. Escaping the pattern and the replacement makes the characters of
                        // the ID string literal.
                        var regex = new Regex(@"\b" + StringHelper.EscapeRXPattern(searchText) + @"\b", RegexOptions.Singleline);
                        node.Value = regex.Replace(node.Value, StringHelper.EscapeRXReplacement(replaceText));
                    }
                });
            });
        }

        private static void adjustImageAlbumObjectIDs(XmlDocument doc)
        {
            // Adjust all occurances of image album OIDs in the image albums section of the XML because the
            // OID must be unique in the parent project
            var oldToNew = new Dictionary<string, string>();
            doc.IterateThroughAllNodes(node =>
            {
                if (NorvoFenXmlHelper.HasNameAndAttribute(node, "imageCategory", "name"))
                {
                    if (node.Attributes != null)
                    {
                        var oldObjectID = node.Attributes["name"].Value;
                        // The "N" format gives 32 hex digits with no hyphens, unlike the
                        // hyphenated GUIDs used for pageItem and image IDs.
                        var newObjectID = Guid.NewGuid().ToString("N");

                        node.Attributes["name"].Value = newObjectID;

                        oldToNew[oldObjectID] = newObjectID;
                    }
                }
            });
            doc.IterateThroughAllNodes(node =>
            {
                oldToNew.Keys.ForEach(oldOid =>
                {
                    var searchText = oldOid;
                    if (NorvoFenXmlHelper.HasNameAndAttribute(node, "image", "categoryName"))
                    {
                        // The comparison ignores case, so a categoryName that differs from the old
                        // name only in letter case is still rewritten.
                        if (node.Attributes != null && node.Attributes["categoryName"].Value.EqualsNoCase(searchText))
                        {
                            var newValue = oldToNew[oldOid];
                            node.Attributes["categoryName"].Value = newValue;
                        }
                    }
                });
            });
        }
    }
}
