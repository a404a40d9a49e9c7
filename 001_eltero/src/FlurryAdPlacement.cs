/// <summary>
/// Three ad placement choices, numbered explicitly from 0 to 2.
/// </summary>
public enum FlurryAdPlacement
{
	BannerBottom = 0,
	BannerTop = 1,
	FullScreen = 2,
}
