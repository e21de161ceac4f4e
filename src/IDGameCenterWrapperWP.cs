using UnityEngine;

using Prime31;

#if UNITY_WP8
using com.prime31;
using WP8_CS_Sharp;
#endif

public class IDGameCenterWrapperWP : IDGameCenterWrapper
{
	#region windows_store_services
	#if UNITY_WP8
	#endif
    #endregion
}
