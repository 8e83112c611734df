using LiteDB;
using SQLiteNetExtensions.Extensions;
using System.Buffers;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.ServiceModel.Syndication;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBase.CoreUiFacility.FormGeneration;
using NorvoFen.RuntimeBase.Layouts.Formatting.Html;
using NorvoFen.RuntimeBasePresentation.Taggables;
using NorvoFen.RuntimeBusinessLogic.Cms.Pages;
using NorvoFen.RuntimeBusinessLogic.Downloading.Lazy;
using NorvoFen.RuntimeBusinessLogic.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Internal.Html;
using NorvoFen.RuntimeBusinessLogic.Internal.ResponsiveImages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Color;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.State;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Fields.State;
using NorvoFen.RuntimeBusinessLogic.Multilinguality;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Jobs;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Bookings;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.CheckoutOptions;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Offerings;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.OptionValues;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Polymorphic;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary.Category;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary.CouponAndTransaction;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary.Regions;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary.Support;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary.Tickets;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using NorvoFen.RuntimeBusinessLogic.Shop.Services;
using NorvoFen.RuntimeBusinessLogic.Shop.UiEvents.EventArgsObjects.Categories;
using NorvoFen.RuntimeBusinessLogic.Shop.UiEvents.EventArgsObjects.Payments;
using NorvoFen.RuntimeBusinessLogic.Widgets;
using NorvoFen.RuntimeBusinessLogic.Widgets.Indexing.Analysis;
using NorvoFen.RuntimeBusinessLogic.Widgets.Tags;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Videos;
using NorvoFen.RuntimeBusinessLogic.Webbing.Layouts.Templates;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    /// <summary>
    /// Payment methods use the plain base storage; only the automation entry points are added here.
    /// </summary>
    public sealed class ShopPaymentMethodController : LocalBaseController<ShopPaymentMethodModel>
    {
        public ShopPaymentMethodController(ShopContext context)
            : base(context)
        {
        }

        /// <summary>
        /// #since 17.1.1
        /// </summary>
        /// <param name="model"></param>
        public void StoreForAutomation(ShopPaymentMethodModel model)
        {
            // Forces the update and skips history, so automation changes leave no history entries.
            StoreCore(model, forceUpdate: true, recordHistory: false);
        }
        /// <summary>
        /// #since 17.1.1
        /// </summary>
        /// <param name="model"></param>
        public void DeleteForAutomation(ShopPaymentMethodModel model)
        {
            // Forces the delete and skips history.
            DeleteCore(model, forceDelete: true, recordHistory: false);
        }

        /// <summary>
        /// #since 17.2.6
        /// </summary>
        /// <returns></returns>
        public ShopPaymentMethodModel[] GetAllForAutomation()
        {
            // Always loads related records recursively, whatever the controller's default setting.
            return base.GetAll(recursiveSelectOverride: true);
        }
    }
}
