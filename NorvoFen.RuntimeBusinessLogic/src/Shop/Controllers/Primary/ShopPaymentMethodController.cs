/*
 * Gives automation callers store, delete and read access to payment-method records through the
 * generic local-storage controller. The store and delete wrappers pass fixed flags to StoreCore
 * and DeleteCore, and the read forces a recursive select. No defaults, preparer or language sync
 * are involved, unlike the legal-entity controller.
 */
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
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.OptionValues;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    /// <summary>
    /// Adds only automation wrappers; ordinary stores, deletes and reads use the inherited members
    /// unchanged.
    /// </summary>
    public sealed class ShopPaymentMethodController : LocalBaseController<ShopPaymentMethodModel>
    {
        public ShopPaymentMethodController(ShopContext context)
            : base(context, true, true, true)
        {
        }

        /// <summary>
        /// #since 17.1.1
        /// </summary>
        /// <param name="model"></param>
        public void StoreForAutomation(ShopPaymentMethodModel model)
        {
            // Stores recursively without marking the database dirty.
            StoreCore(model, true, false);
        }
        /// <summary>
        /// #since 17.1.1
        /// </summary>
        /// <param name="model"></param>
        public void DeleteForAutomation(ShopPaymentMethodModel model)
        {
            // Deletes recursively without marking the database dirty.
            DeleteCore(model, true, false);
        }

        /// <summary>
        /// #since 17.2.6
        /// </summary>
        /// <returns></returns>
        public ShopPaymentMethodModel[] GetAllForAutomation()
        {
            // Forces recursive selection whatever the controller's default, so automation callers
            // get each payment method together with its related records, as RecursiveSelect
            // governs for the other controllers.
            return base.GetAll(recursiveSelectOverride: true);
        }
    }
}
