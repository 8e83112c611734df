/*
 * Payment methods the shop model knows, each with a Description attribute holding display text,
 * mostly in German.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper
{
    public enum ShopPaymentMethod
    {
        [Description("PayPal")]
        PayPal,

        [Description("Kreditkarte (Stripe.com)")]
        CreditCardStripe,

        [Description("Vorkasse")]
        Vorkasse,

        [Description("Rechnung")]
        Invoice,

        [Description("Nachnahme")]
        Nachnahme,

        [Description("Manuelle Zahlung")]
        Manual,
    }
}
