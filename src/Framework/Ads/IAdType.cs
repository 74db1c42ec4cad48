namespace Framework.Ads
{
	/// <summary>
	/// The ad networks an interstitial can come from.
	/// </summary>
	public enum IAdType
	{
		Mopub,
		AppLovin
	}
}
