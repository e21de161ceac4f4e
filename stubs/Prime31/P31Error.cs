// Stand-in for the Prime31 plugins' error (Prime31.P31Error): what a failed plugin call reports.
namespace Prime31
{
	/// <summary>An error reported by a plugin.</summary>
	public class P31Error
	{
		public string message { get; private set; }

		public P31Error(string message)
		{
			this.message = message;
		}
	}
}
