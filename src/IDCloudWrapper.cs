/// <summary>
/// A static facade that forwards every call and both flags straight to IDCloudWrapperAndroid, so
/// the managers use a single entry point. CloudEnabled and CloudAvailable read and write the
/// Android flags directly with no extra logic. The default values given to the getters are passed
/// through unchanged.
/// </summary>
public class IDCloudWrapper
{
	public	static	bool			CloudEnabled
	{
		get{ return IDCloudWrapperAndroid.CloudEnabled; }
		set{ IDCloudWrapperAndroid.CloudEnabled = value; }
	}
	
	
	public	static	bool			CloudAvailable
	{
		get{ return IDCloudWrapperAndroid.CloudAvailable; }
		set{ IDCloudWrapperAndroid.CloudAvailable = value; }
	}
	
	
	public			static	void	Init()
	{
		IDCloudWrapperAndroid.Init();
	}
	
	
	public			static	bool	synchronize()
	{
		return IDCloudWrapperAndroid.synchronize();
	}
	
	
	public			static	bool    hasKey(string strKey)
	{
		return IDCloudWrapperAndroid.hasKey(strKey);
	}	
	
	
	public			static	void    SetInt(string strKey,int nVal)
	{
		IDCloudWrapperAndroid.SetInt(strKey, nVal);
	}
	
	
	public			static	int 	GetInt(string strKey,int nDefaultVal=0)
	{
		return IDCloudWrapperAndroid.GetInt(strKey, nDefaultVal);
	}
	
	
	public			static	void    SetFloat(string strKey,float fVal)
	{
		IDCloudWrapperAndroid.SetFloat(strKey, fVal);
	}
	
	
	public			static	float 	GetFloat(string strKey, float fDefaultVal=0.0f)
	{
		return IDCloudWrapperAndroid.GetFloat(strKey, fDefaultVal);
	}
	
	
	public			static	void    SetString(string strKey,string strVal)
	{
		IDCloudWrapperAndroid.SetString(strKey, strVal);
	}
	
	
	public			static	string 	GetString(string strKey,string strDefaultVal)
	{
		return IDCloudWrapperAndroid.GetString(strKey, strDefaultVal);
	}
	
	
	public			static	void    removeObjectForKey(string strKey)
	{
		IDCloudWrapperAndroid.removeObjectForKey(strKey);
	}
}
