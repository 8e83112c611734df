/*
 * Produces creator-link HTML for a project and stores it under zp_creator_link in the project's
 * dynamic settings. The first use loads notice data from the fetcher or BuiltInDefaults, expands
 * it with Repeat and keeps it in a static field. Each new text picks one anchor text and one link
 * destination at random.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental.FreewareVersionNotices
{
    internal sealed class FreewareVersionNoticeController
    {
        #region Fields

        private readonly Random _random = new Random();

        private static readonly Lazy<FreewareVersionNoticeController> MyInstance = new Lazy<FreewareVersionNoticeController>(() => new FreewareVersionNoticeController());

        /// <summary>
        /// Loaded once; after that, any fetcher passed in is ignored.
        /// </summary>
        private static FetchedVersionNotice _fetched = null;
        public const string CreatorTextSettingKey = "zp_creator_link";

        #endregion // Fields

        #region Constructors

        private FreewareVersionNoticeController()
        {
        }

        #endregion // Constructors

        #region Properties
        
        public static FreewareVersionNoticeController Instance => MyInstance.Value;

        #endregion // Properties

        #region Methods

        public string GetCreatorText(WebProject webProject, IFreewareVersionNoticeFetcher? fetcher)
        {
            // A stored non-blank text wins, so a project keeps the same link across calls. A null
            // project skips both this lookup and the save.
            string? creatorText = (webProject?.SettingsDynamic[CreatorTextSettingKey] as string);

            if (!string.IsNullOrWhiteSpace(creatorText))
                return creatorText;

            creatorText = doGetCreatorText(fetcher);

            if (webProject != null)
            {
                webProject.SettingsDynamic[CreatorTextSettingKey] = creatorText;
                webProject.SettingsDynamic.Flush();
                webProject.SettingsDynamic.Persist();
            }

            return creatorText ?? string.Empty;
        }

        private string? doGetCreatorText(IFreewareVersionNoticeFetcher? fetcher)
        {
            initialize(fetcher);

            // Random.Next(0, 0) returns 0, and the Length checks below turn an empty or missing
            // array into null instead of indexing it.
            int indexAnchorText =
                _random.Next(0, _fetched?.AnchorTexts?.Length ?? 0);
            int indexLinkOption =
                _random.Next(0, _fetched?.LinkDestinations?.Length ?? 0);

            var anchorText =
                _fetched?.AnchorTexts?.Length > 0 ? _fetched?.AnchorTexts?[indexAnchorText] : null;
            var linkOption =
                _fetched?.LinkDestinations?.Length > 0 ? _fetched?.LinkDestinations?[indexLinkOption] : null;

            // The anchor's own Url wins when set, otherwise the link destination's is used, and a
            // null replacement removes its placeholder. The last Replace turns class="zp" > into
            // class="zp"> when nofollow is empty.
            string? html =
                _fetched?.AnchorTemplate?.Replace(@"{url}", string.IsNullOrEmpty(anchorText?.Url) ? linkOption?.Url : anchorText?.Url)
                .Replace(@"{text}", anchorText?.Text)
                .Replace(@"{nofollow}", (anchorText?.NoFollow == true) ? @"rel=""sponsored nofollow""" : string.Empty)
                .Replace(@" >", @">");

            return html;
        }

        private void initialize(IFreewareVersionNoticeFetcher? fetcher)
        {
            if (_fetched == null)
            {
                var fetchedModel = fetcher?.Fetch() ?? null;

                if (fetchedModel == null)
                    fetchedModel = BuiltInDefaults.Get();

                _fetched = fetchedModel.Repeat();
            }
        }

        #endregion // Methods
    }
}
