// Stand-in for the ad service (TGCustomAds, its full-screen ad controller and the ads bar): the
// interstitial is always available, shows nothing, and tells the delegate that it started and closed.
using UnityEngine;

public class FullScreenAdController : MonoBehaviour
{
	public bool			m_bAdsDisplaying;
}

public class TGCustomAds : MonoBehaviour
{
	public FullScreenAdController	m_fullScreenAdsController;
	private GameObject				m_delegate;
	
	public void SetDelegate(GameObject go)
	{
		m_delegate = go;
		if (m_delegate != null)
			m_delegate.SendMessage("OnCustomFullScreenAdsAvailableFromTGCustomAds");
	}
	
	public void ShowInterstitial()
	{
		Debug.Log("TGCustomAds.ShowInterstitial");
		m_fullScreenAdsController.m_bAdsDisplaying = true;
		if (m_delegate != null)
			m_delegate.SendMessage("OnCustomCustomFullScreenAdsStartedFromTGCustomAds");
		m_fullScreenAdsController.m_bAdsDisplaying = false;
		if (m_delegate != null)
			m_delegate.SendMessage("OnCustomCustomFullScreenAdsClosedFromTGCustomAds");
	}
}

public class TGAdsBarController : MonoBehaviour
{
	public void TappedOnButton(string name)
	{
		Debug.Log("TGAdsBarController.TappedOnButton: " + name);
	}
}
