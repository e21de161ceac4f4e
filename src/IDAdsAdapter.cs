/*
 * Base class for ad network adapters. Its virtual members default to having no ads: an
 * interstitial is never ready and showing returns false. Subclasses override only what their
 * network supports, and call base ShowBanner and HideBanner to keep IsVisible current. Two static
 * events tell listeners when any adapter's interstitial finishes or becomes ready. Subclasses
 * raise them through protected helpers that pass the adapter itself.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class IDAdsAdapter : MonoBehaviour
{
	/// <summary>
	/// Support flags are set by subclasses in their Awake.
	/// </summary>
	protected bool							m_bBannersSupported = false;
	protected bool							m_bInterstitialSupported = false;
	/// <summary>
	/// Subclasses set this flag when they show an interstitial.
	/// </summary>
	protected bool							m_bInterstitialVisible = false;
	bool									m_bIsVisible = false;

	public static event System.Action<IDAdsAdapter> EventInterstitialDidFinish;
	public static event System.Action<IDAdsAdapter> EventInterstitialDidInit;

	public bool IsVisible
	{
		get { return m_bIsVisible; }
	}

	public virtual string AdapterName
	{
		get { return "Unknown"; }
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	public virtual void Init( string location, bool bBanner )
	{
	}

	protected virtual void OnDestroy()
	{
	}

	public virtual bool IsInterstitialReady( string location = "" )
	{
		return false;
	}

	public virtual void RequestInterstitial( string location = "" )
	{
	}

	public virtual bool ShowInterstitial( string location = "" )
	{
		return false;
	}

	public virtual void RequestBanner( string location = "" )
	{
	}

	public virtual void RefreshBanner( string location = "" )
	{
	}

	public virtual void ShowBanner( string location = "" )
	{
		m_bIsVisible = true;
	}

	public virtual void HideBanner( string location = "" )
	{
		m_bIsVisible = false;
	}

	public virtual void DestroyBanner()
	{
	}


	protected void LaunchEventInterstitialDidFinish()
	{
		if(EventInterstitialDidFinish != null)
		{
			EventInterstitialDidFinish(this);
		}
	}

	protected void LaunchEventInterstitialDidInit()
	{
		if(EventInterstitialDidInit != null)
		{
			EventInterstitialDidInit(this);
		}
	}

	/// <summary>
	/// Calls compile away unless ENABLE_LOGS is defined, and then their arguments are not evaluated
	/// either. The message is prefixed with the runtime type name.
	/// </summary>
	[Conditional("ENABLE_LOGS")]
	protected void Log( string msg )
	{
		Debug.Log("ID ADS<" + GetType() + ">: " + msg);
	}
}
