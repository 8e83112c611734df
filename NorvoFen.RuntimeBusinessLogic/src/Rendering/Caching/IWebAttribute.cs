/*
 * Declares a web attribute as a settable name and value, beside a one-member cache change-type
 * enum.
 */
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Caching
{
    public enum CacheOutsideChangeType
    {
        Unknown,
    }

    public interface IWebAttribute
    {		
		string Name { get; set; }
		string Value { get; set; }
    }
}
