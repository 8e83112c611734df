/*
 * Rewrites references to the form-mailer script in page text from its old media path to its assets
 * path. Null, empty or whitespace-only text is returned unchanged.
 */
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Helper
{
    public static class FormUrlConverter
    {
        public static string Convert(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }
            // The forms that carry the root-path placeholder are replaced first. If the bare form
            // ran first, it would match inside them and leave the placeholder in front of the new
            // assets path.
            text = text.ReplaceNoCase("#page(path_to_root)media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php?sc", "assets/php/formmailer/SendEmail.php?sc");
            text = text.ReplaceNoCase("#page(path_to_root)media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php", "assets/php/formmailer/SendEmail.php");

            text = text.ReplaceNoCase("media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php?sc", "assets/php/formmailer/SendEmail.php?sc");
            text = text.ReplaceNoCase("media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php", "assets/php/formmailer/SendEmail.php");

            return text;
        }
    }
}
