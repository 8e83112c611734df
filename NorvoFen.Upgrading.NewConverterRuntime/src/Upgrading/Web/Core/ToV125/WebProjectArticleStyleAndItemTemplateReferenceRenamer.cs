/*
 * Renames old German article style and item template names, which contain spaces, slashes and
 * umlauts, to mostly lowercase hyphenated identifiers. Rename walks every article, active or not.
 * processOneArticle tests both its ItemTemplateName and its StyleName against each entry of
 * Mappings through checkRename, and stores the article only if something matched. RenameString
 * applies the same table to a single string and returns it. Matching is always on the whole name
 * ignoring case, never on part of it.
 */
using System.Collections.Generic;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125 {
    internal sealed class WebProjectArticleStyleAndItemTemplateReferenceRenamer {

        private readonly WebProject _webProject;

        public WebProjectArticleStyleAndItemTemplateReferenceRenamer(WebProject webProject) {
            _webProject = webProject;
        }

        /// <summary>
        /// Null, empty and whitespace-only input comes back unchanged; any other input passes
        /// through every mapping, each seeing the result of the ones before. Because only whole
        /// names match, "Gästebuch (PHP)" becomes "gaestebuch-(php)" and "Untermenü mit
        /// Beschreibung" is never turned into "untermenue mit Beschreibung".
        /// </summary>
        public static string RenameString(string input) {
            if (string.IsNullOrWhiteSpace(input)) {
                return input;
            }

            var changed = false;
            foreach (var mapping in Mappings) {
                input = checkRename(ref changed, input, mapping);
            }
            return input;
        }

        /// <summary>
        /// Keys are old names and values are new ones. Several old spellings share a target, such
        /// as "facebook like box" and "facebook like-box" both becoming facebook-like-box. Targets
        /// are not always the lowercased key: "Mehrzeilig" becomes "mehrspaltig", "1/3 - 2/3"
        /// becomes "1 Drittel - 2 Drittel" and "Überschrift 1" keeps its capital as "Ueberschrift
        /// 1".
        /// </summary>
        private static readonly Dictionary<string, string> Mappings = new Dictionary<string, string> {
                    { "Artikelübersicht", "artikeluebersicht" }, 
                    { "Web-ArtikelübersichtV12", "web-artikeluebersichtv12" }, 
                    { "Gästebuch (PHP)", "gaestebuch-(php)" }, 
                    { "Gästebuch", "gaestebuch" }, 
                    { "Geschützter Bereich", "geschuetzter-bereich" }, 
                    { "Seitenübersicht", "seitenuebersicht" }, 
                    { "SeitenübersichtV12", "seitenuebersichtv12" }, 
                    { "Untermenü", "untermenue" }, 
                    { "Untermenü mit Beschreibung", "untermenue-mit-beschreibung" }, 
                    { "Überschrift", "ueberschrift" }, 
                    { "Überschrift 1", "Ueberschrift 1" }, 
                    { "Überschrift 2", "Ueberschrift 2" }, 
                    { "Überschrift 3", "Ueberschrift 3" }, 
                    { "Veranstaltungsübersicht", "veranstaltungsuebersicht" }, 
                    { "Zweispaltiger Text", "zweispaltiger-text" }, 
                    { "1/3 - 2/3", "1 Drittel - 2 Drittel" }, 
                    { "2/3 - 1/3", "2 Drittel - 1 Drittel" }, 
                    { "Spalten-Artikel", "spalten-artikel" }, 
                    { "1/2 Spalte", "1-2-spalte" }, 
                    { "1/3 Spalte", "1-3-spalte" }, 
                    { "2/3 Spalte", "2-3-spalte" }, 
                    { "ganze Spalte", "ganze-spalte" }, 
                    { "LightUp - Variante 1", "lightup-variante-1" }, 
                    { "LightUp - Variante 2", "lightup-variante-2" }, 
                    { "Bilder in neuem Fenster", "bilder-in-neuem-fenster" }, 
                    { "Bilder ohne Vorschau", "bilder-ohne-vorschau" }, 
                    { "Bilder und Vorschau", "bilder-und-vorschau" }, 
                    { "Bilder und Vorschau mit Scrollbereich", "bilder-und-vorschau-mit-scrollbereich" }, 
                    { "LightUp - Bild links", "lightup-bild-links" }, 
                    { "LightUp - Bild rechts", "lightup-bild-rechts" }, 
                    { "PopUp - Bild links", "popup-bild-links" }, 
                    { "PopUp - Bild rechts", "popup-bild-rechts" }, 
                    { "Quelltext (HTML)", "quelltext-(html)" }, 
                    { "Zugriff über Kennwort", "zugriff-ueber-kennwort" }, 
                    { "Bilderalbum Neu", "bilderalbum-neu" }, 
                    { "Laufschrift Neu", "laufschrift-neu" }, 
                    { "\"Nach oben\"-Verweis", "nach-oben-verweis" }, 
                    { "Bild links", "bild-links" }, 
                    { "Bild links (Text umfliessend)", "bild-links-(text-umfliessend)" }, 
                    { "Bild rechts", "bild-rechts" }, 
                    { "Bild rechts (Text umfliessend)", "bild-rechts-(text-umfliessend)" }, 
                    { "Google Maps", "google-maps" }, 
                    { "Google Kalender", "google-kalender" }, 
                    { "disqus kommentare", "disqus-kommentare" }, 
                    { "facebook kommentare", "facebook-kommentare" }, 
                    { "facebook like box", "facebook-like-box" }, 
                    { "facebook like-box", "facebook-like-box" }, 
                    { "facebook like button", "facebook-like-button" }, 
                    { "facebook like-button", "facebook-like-button" }, 
                    { "geschuetzter bereich", "geschuetzter-bereich" }, 
                    { "google suche", "google-suche" }, 
                    { "iframe simple", "iframe-simple" }, 
                    { "online artikel", "online-artikel" }, 
                    { "popup bild", "popup-bild" }, 
                    { "quelltext (html)", "quelltext-(html)" }, 
                    { "warenkorb anzeige", "warenkorb-anzeige" }, 
                    { "warenkorb onlineshop konfiguration", "warenkorb-onlineshop-konfiguration" }, 
                    { "Warenkorb / Onlineshop-Konfiguration", "warenkorb-onlineshop-konfiguration" }, 
                    { "bilder galerie", "bilder-galerie" }, 
                    { "bilderalbum neu", "bilderalbum-neu" }, 
                    { "multimedia objekt", "multimedia-objekt" }, 
                    { "nach oben verweis", "nach-oben-verweis" }, 
                    { "popup fenster", "popup-fenster" }, 
                    { "rss feed", "rss-feed" }, 
                    { "spalten artikel", "spalten-artikel" }, 
                    { "twitter livestream", "twitter-livestream" }, 
                    { "web artikelübersicht", "web-artikeluebersicht" }, 
                    { "web-artikelübersicht", "web-artikeluebersicht" }, 
                    { "zweispaltiger text", "zweispaltiger-text" }, 
                    { "Standard mit Beschreibung", "standard-mit-beschreibung" }, 
                    { "Mehrzeilig", "mehrspaltig" }, 
                    { "Mehrzeilig mit Beschreibung", "mehrspaltig-mit-beschreibung" }, 
                    { "Standard", "standard" }, 
                    { "FormularV12", "formular"}
                };

        /// <summary>
        /// Every article is visited, including inactive ones.
        /// </summary>
        public void Rename() {
            foreach (var article in _webProject.ArticleManager.GetAllArticles(ArticleActiveMode.All)) {
                processOneArticle(article);
            }
        }

        private static void processOneArticle(WebArticle article) {
            bool changed = false;
            // Both names are checked against every entry; changed stays true once any check has
            // matched.
            foreach (var mapping in Mappings) {
                article.ItemTemplateName = checkRename(ref changed, article.ItemTemplateName, mapping);
                article.StyleName = checkRename(ref changed, article.StyleName, mapping);
            }

            if (changed) {
                // Store runs at most once per article, after both names have been processed.
                article.Store();                
            }
        }

        /// <summary>
        /// Returns the mapped value and sets changed when currentValue equals the key ignoring
        /// case; otherwise it returns currentValue and leaves the flag alone. A name that already
        /// reads "standard" still equals the key "Standard", so it is returned as "standard" and
        /// counts as a change.
        /// </summary>
        private static string checkRename(ref bool changed, string currentValue, KeyValuePair<string, string> mapping) {
            if (currentValue.EqualsNoCase(mapping.Key)) {
                changed = true;
                return mapping.Value;
            }

            return currentValue;
        }
    }

}
