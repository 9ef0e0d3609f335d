namespace Belbevio
{
	/// <summary>
	/// One virtual currency package of the project, as ParseVirtualCurrency reads it.
	/// </summary>
	public class XsolloaVirtualCurrencyPackage
	{
		public int id_;
		public int amount_;
		public float price_;
		public bool enabled_;
	}
}
