namespace NorvoFen.LicensingV12.Products
{
	/// <summary>
	/// The product that a host runs, as 020's host interface hands it out; no member of it is read.
	/// </summary>
	public class ProductInfo
	{
	}
}
