// Stand-in for the Prime31 Flurry plugin, FlurryAdPlacement: where an ad shows.
/// <summary>The placement of a Flurry ad.</summary>
public enum FlurryAdPlacement
{
	FullScreen
}
