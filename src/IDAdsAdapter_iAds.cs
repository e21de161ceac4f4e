/*
 * Ad adapter subclass whose only shown behavior is reporting a constant name.
 */
using UnityEngine;


// iAds adapter
public class IDAdsAdapter_iAds : IDAdsAdapter
{
	private bool			m_bInitialized = false;

	public override string AdapterName { get { return "iAds"; } }
}
