// Stand-in for the Prime31 plugins' JSON array (Prime31.JsonArray): what Json.decode gives for a
// JSON array; its text is the JSON it holds.
using System.Collections.Generic;

namespace Prime31
{
	/// <summary>A decoded JSON array.</summary>
	public class JsonArray : List<object>
	{
		public override string ToString()
		{
			return Json.encode(this);
		}
	}
}
