public class SkinCache
{
	public string eventCode;

	public bool isNotForSale;

	/// <summary>
	/// This only assigns. Both fields stay public and writable afterwards.
	/// </summary>
	public SkinCache(string eventCode, bool isNotForSale)
	{
		this.eventCode = eventCode;
		this.isNotForSale = isNotForSale;
	}
}
