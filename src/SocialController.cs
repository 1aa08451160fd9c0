/*
 * Each public method opens one external page in the browser, for use as a button handler. Most
 * addresses come from GlobalConfig; the troubleshooting address comes from localization and can
 * differ by language.
 */
using UnityEngine;

public class SocialController : MonoBehaviour {
	public LocalizeText TroubleshootingLoclizeText;

	public void FB()
	{
		Application.OpenURL(GlobalConfig.Instance.FacebookURL);
	}

	public void VK()
	{
		Application.OpenURL(GlobalConfig.Instance.VkURL);
	}

	public void Twitter()
	{
		Application.OpenURL(GlobalConfig.Instance.TwitterURL);
	}

	public void Website()
	{
		Application.OpenURL(GlobalConfig.Instance.Website);
	}

	public void Troubleshooting()
	{
		Application.OpenURL(LocalizationManager.Get("troubleshooting_url"));
	}

    public void Weibo()
    {
        Application.OpenURL(GlobalConfig.Instance.WeiboURL);
    }
}
