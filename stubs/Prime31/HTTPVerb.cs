// Stand-in for the Prime31 plugins' REST kit, HTTPVerb: the method of a Graph request.
namespace Prime31
{
	/// <summary>HTTP method of a request.</summary>
	public enum HTTPVerb
	{
		GET,
		POST
	}
}
