// Stand-in for the Prime31 plugins' JSON object (Prime31.JsonObject): what Json.decode gives for a
// JSON object; its text is the JSON it holds.
using System.Collections.Generic;

namespace Prime31
{
	/// <summary>A decoded JSON object: names to values.</summary>
	public class JsonObject : Dictionary<string, object>
	{
		public override string ToString()
		{
			return Json.encode(this);
		}
	}
}
