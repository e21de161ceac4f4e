/*
 * Ad adapter with no network behind it; it keeps every no-ad default of the base.
 */
using UnityEngine;

public class IDAdsAdapter_Offline : IDAdsAdapter
{
	public override string AdapterName
	{
		get { return "Offline"; }
	}

	protected override void Start()
	{
		base.Start();
	}
}
