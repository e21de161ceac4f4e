/// <summary>
/// Adds nothing to the base adapter, so every ad call keeps the no-ad defaults.
/// </summary>
public class IDAdsAdapter_Amazon : IDAdsAdapter
{
	public IDAdsAdapter_Amazon()
	{
	}
}
