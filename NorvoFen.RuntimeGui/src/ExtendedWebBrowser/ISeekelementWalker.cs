/*
 * Declares a reversible string transform on HTML and a settable slot holding one.
 */
namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
	public interface ISpecialsProtector
	{
		string Protect(string html);
		string Unprotect(string html);
	}

	public interface ISpecialsProtectorOwner
	{
		ISpecialsProtector SpecialsProtector { get; set; }
	}
}
