namespace Belbevio
{
	/// <summary>
	/// One virtual currency package of the project, as ParseVirtualCurrency reads it.
	/// </summary>
	public class XsollaVirtualCurrencyPackage
	{
		public int id_;
		public int amount_;
		public float price_;
		public bool enabled_;
	}
}
