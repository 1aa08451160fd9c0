/*
 * Builds a share image from a game or quiz result and passes it to the native share sheet. The
 * static Share loads ShareScene additively, finds this component in it and fills the result canvas
 * from the static text, icon and score fields. It also reads sprites from the ScoresLayout or
 * QuizResultsLayout found in the scenes already loaded, so callers set those statics first.
 * ShareCoroutine renders the canvas through ScreenshotCamera and reads its screen rect into a
 * texture. It saves that texture as a timestamped JPG, hands the file to NativeShare, then unloads
 * ShareScene. A separate path uploads a texture to Imgur and opens a network's share page with the
 * returned link.
 */
using System;
using System.IO;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Specialized;
using System.Xml.Linq;
using System.Net.Security;

public class ScreenshotTaker : MonoBehaviour
{
	public enum ShareType
	{
		GameResult,
		QuizResult
	}

	public enum Socials
	{
		vk,
		fb,
		twitter,
		weibo
	}

    public Camera ScreenshotCamera;

    [Header("Game result")]
    public Transform GameResultRoot;
    public Text GameResultTotal;
    public Text GameResultVerdict;
    public Image Calsatro;
    public Image CalsatroForeground;

    [Header("Quiz result")]
    public Transform QuizResultRoot;
    public Text QuizResultTotal;
    public Text QuizResultVerdict;
    public Transform ScoresContainer;

    /// <summary>
    /// These are static so callers can set them before ShareScene exists; ShareGameResult and
    /// ShareQuizResult copy them into the scene's Text fields once the instance is found.
    /// </summary>
    public static string GameResultTotalText;
    public static string GameResultVerdictText;
    public static string QuizResultTotalText;
    public static string QuizResultVerdictText;
    public static Sprite ScarabIcon;
    public static int QuizScore;
    

    /// <summary>
    /// Init sets this from whichever ScreenshotTaker FindObjectOfType returns across all loaded
    /// scenes.
    /// </summary>
    private static ScreenshotTaker _instance;

	/// <summary>
	/// This suffix follows the timestamp in Save_Screenshot, and its .jpg extension is what
	/// Clear_SavedScreenShots matches.
	/// </summary>
	private string _screenshotName = "screenshot.jpg";

	/// <summary>
	/// This is cached once and reused for every 50 ms poll in DelayedShare_Image.
	/// </summary>
	private WaitForSeconds _delay = new WaitForSeconds(.05f);

	private ShareType _shareType;

	/// <summary>
	/// The coroutine runs on CoroutineHelper's instance because this component only exists after
	/// ShareScene has loaded.
	/// </summary>
	public static void Share (ShareType shareType)
	{
		CoroutineHelper.Instance.StartCoroutine(Init(shareType));
	}

	private static IEnumerator Init(ShareType shareType)
    {
		// The scene is loaded additively so the current scene, with the layouts read later, stays
		// loaded.
		var loading = SceneManager.LoadSceneAsync("ShareScene", LoadSceneMode.Additive);

		while (!loading.isDone)
		{
            yield return null;
		}

		_instance = FindObjectOfType<ScreenshotTaker>();

		if (_instance == null)
		{
			Debug.LogError("Failed to find ScreenshotTaker");
			yield break;
		}

        // One extra frame passes between finding the instance and filling its UI.
        yield return null;

        _instance._shareType = shareType;

		switch (shareType)
		{
			case ShareType.GameResult:
				_instance.ShareGameResult();
				break;

			case ShareType.QuizResult:
				_instance.ShareQuizResult();
				break;
		}
	}

	private void ShareGameResult()
	{
        GameResultTotal.text = GameResultTotalText;
        GameResultVerdict.text = GameResultVerdictText;

        // ScoresLayout is searched in every loaded scene; if it is missing, the error is logged
        // and the screenshot is still taken with the scene's own sprites.
        var scoresLayout = FindObjectOfType<ScoresLayout>();

        if (scoresLayout != null)
        {
            // Calsatro receives the layout's fresco background, and CalsatroForeground receives
            // the layout's Calsatro sprite.
            Calsatro.sprite = scoresLayout.FrescoBackground.sprite;
            CalsatroForeground.sprite = scoresLayout.Calsatro.sprite;
        }
        else
        {
            Debug.LogError("Failed to find ScoresLayout");
        }

		Share(GameResultRoot);
	}

	private void ShareQuizResult()
	{
		var quizResultsLayout = FindObjectOfType<QuizResultsLayout>();

		if (quizResultsLayout != null)
		{
            ScoresContainer.gameObject.DeleteAllChildrenImmediate();

            // Ten icons are always built, and index i is coloured when i < QuizScore; for example,
            // QuizScore 7 colours indexes 0–6 and grays 7–9.
            for (var i = 0; i < 10; i++)
            {
				AddScoreIcon(ScarabIcon, i < QuizScore, quizResultsLayout);
            }
		}
		else
		{
            Debug.LogError("Failed to find QuizResultsLayout");
		}

        // The texts are set even when QuizResultsLayout is missing, so the capture then shows text
        // without icons.
        QuizResultTotal.text = QuizResultTotalText;
        QuizResultVerdict.text = QuizResultVerdictText;

		Share(QuizResultRoot);
	}

	private void AddScoreIcon(Sprite iconSprite, bool enabled, QuizResultsLayout quizResultsLayout)
    {
		var icon = Instantiate(quizResultsLayout.ScoreIconPrefab);

		var scoresIconView = icon.GetComponent<ScoresIconView>();

        scoresIconView.Background.sprite = quizResultsLayout.GoldBackground;
		scoresIconView.Icon.sprite = iconSprite;

		// A null material makes the Image fall back to its default material, which draws the icon
		// in full colour.
		var material = enabled ? null : quizResultsLayout.GrayscaleMaterial;
        scoresIconView.Icon.material = material;
        scoresIconView.Background.material = material;

        icon.transform.SetParent(ScoresContainer);
        // SetParent keeps the world transform by default, which can leave a scale other than one
        // under the container, so the scale is reset here.
        icon.transform.localScale = Vector3.one;
    }

	private void Share(Transform canvasToScreen)
	{
        StartCoroutine(ShareCoroutine(canvasToScreen));
    }

    IEnumerator ShareCoroutine(Transform canvasToScreen)
    {
        int width = ScreenshotCamera.pixelWidth;
        int height = ScreenshotCamera.pixelHeight;

        // The canvas and camera are switched on only for this capture and switched off again right
        // after ReadPixels.
        canvasToScreen.gameObject.SetActive(true);
        ScreenshotCamera.enabled = true;

        // ReadPixels needs a finished frame, so the code waits for end of frame and then renders
        // the screenshot camera explicitly just before reading.
        yield return new WaitForEndOfFrame();

        ScreenshotCamera.Render();
        RectTransform rectTr = canvasToScreen.GetComponent<RectTransform>();
        Rect rect = RectTransformToScreenSpace(rectTr);
        // The texture size is the screen rect floored; for example, a rect 1079.6 wide gives 1079
        // pixels, and RGB24 drops alpha.
        Texture2D screenshotTexture = new Texture2D(Mathf.FloorToInt(rect.size.x), Mathf.FloorToInt(rect.size.y), TextureFormat.RGB24, false);
        screenshotTexture.ReadPixels(rect, 0, 0);
        screenshotTexture.Apply();

        ScreenshotCamera.enabled = false;

        canvasToScreen.gameObject.SetActive(false);

        yield return null;
        Debug.Log("Save_Screenshot");
        // Yielding the nested IEnumerator waits until the file is written and the share call is
        // made, so the scene is unloaded only afterwards.
        yield return Save_Screenshot(screenshotTexture);
        Debug.Log("UnloadSceneAsync");

        // Unloading ShareScene also removes this ScreenshotTaker together with its canvases.
        SceneManager.UnloadSceneAsync("ShareScene");
    }

    /// <summary>
    /// This writes PNG bytes under a fixed name in persistentDataPath, deletes any earlier file
    /// first so it is replaced, and returns the full path.
    /// </summary>
    private string SaveImageToFile(Texture2D texture, string screenshotName)
    {
        byte[] bytes = texture.EncodeToPNG();

        var filePath = Path.Combine(Application.persistentDataPath, screenshotName);

        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        File.WriteAllBytes(filePath, bytes);

        Debug.LogFormat("Screenshot saved [ {0} ]", filePath);

        return filePath;
    }

	private IEnumerator Save_Screenshot(Texture2D screenshot)
	{
		// The day-first timestamp has one-second precision, so two captures within the same second
		// get the same path and the second overwrites the first.
		var screenShotPath = Application.persistentDataPath + "/" + DateTime.Now.ToString("ddMMyyyy_HH_mm_ss") + "_" + _screenshotName;
		Debug.Log("Path " + screenShotPath);
		File.WriteAllBytes(screenShotPath, screenshot.EncodeToJPG());

		yield return DelayedShare_Image(screenShotPath);
	}

	//Delete saved screenshots
	public void Clear_SavedScreenShots()
	{
		string folderPath = Application.persistentDataPath;
		var directory = new DirectoryInfo(folderPath);
		// Only *.jpg files directly in persistentDataPath match, which covers Save_Screenshot's
		// output but not the PNG written by SaveImageToFile.
		var jpgFiles = directory.GetFiles("*.jpg");

		foreach (var file in jpgFiles)
		{
			File.Delete(file.FullName);
		}
	}

	private IEnumerator DelayedShare_Image(string screenShotPath)
	{
		// The loop polls every _delay until the path exists; after the synchronous write in
		// Save_Screenshot, the first check normally succeeds.
		while (!File.Exists(screenShotPath))
		{
			yield return _delay;
		}

		NativeShare_Image(screenShotPath);
	}

	private void NativeShare_Image(string screenShotPath)
	{
		string email = string.Empty;
		string preFilledText = string.Empty;

		string URL = null;
		string title = "Select sharing app";

		Debug.Log("Started sharing");
		// The MIME type "image/jpg" matches the JPG encoding used in Save_Screenshot.
		NativeShare.Share(email, screenShotPath, URL, preFilledText, "image/jpg", true, title);
	}

	/// <summary>
	/// For each network, the PNG is first uploaded to Imgur and the returned link is placed into
	/// that network's share URL together with shareText as given. If no link comes back, the URL
	/// carries an empty value.
	/// </summary>
	private void ShareImage(Socials shareTo, Texture2D texture, string shareText = "")
	{
		switch (shareTo)
		{
			case Socials.fb:
				var fbURL = UploadImageToImgur(texture.EncodeToPNG());
				Application.OpenURL(string.Format("http://www.facebook.com/sharer/sharer.php?u={0}", fbURL));
				break;

			case Socials.twitter:
				var twittetURL = UploadImageToImgur(texture.EncodeToPNG());
				Application.OpenURL(string.Format("https://twitter.com/share?text={0}&url={1}", shareText, twittetURL));
				break;

			case Socials.vk:
				var vkURL = UploadImageToImgur(texture.EncodeToPNG());
				Application.OpenURL(string.Format("https://vk.com/share.php?title={0}&url={1}", shareText, vkURL));
				break;

			case Socials.weibo:
				var weiboURL = UploadImageToImgur(texture.EncodeToPNG());
				Application.OpenURL(string.Format("http://service.weibo.com/share/share.php?title={0}&pic={1}", shareText, weiboURL));
				break;
		}
	}

	/// <summary>
	/// This blocks while it posts the base64 image as form data with a Client-ID header. It then
	/// parses the XML reply and returns the first link element's text, or an empty string.
	/// </summary>
	private string UploadImageToImgur(byte[] image)
	{
		using (var client = new WebClient())
		{
			var clientKey = "YOUR_IMGUR_CLIENT_ID";
			client.Headers.Add("Authorization", "Client-ID " + clientKey);

			NameValueCollection formData = new NameValueCollection
            {
                       { "image", Convert.ToBase64String(image) },
                       { "name", "Egypt old kingdom" },
                       { "title", "Title" },
                       { "description", "Description"}
            };
			// This assigns the process-wide ServicePointManager callback, so it also applies to
			// later HTTPS requests, not only this upload.
			ServicePointManager.ServerCertificateValidationCallback = MyRemoteCertificateValidationCallback;

			var response = client.UploadValues("https://api.imgur.com/3/upload.xml", formData);

			var doc = XDocument.Load(new MemoryStream(response));
			var link = doc.Descendants("link").FirstOrDefault();
			if (link == null)
			{
				return string.Empty;
			}
			Debug.Log(link.Value);
			return link.Value;
		}
	}

	/// <summary>
	/// Any SSL error other than chain errors returns false at once. With chain errors, each status
	/// other than RevocationStatusUnknown rebuilds the chain with online revocation checks on the
	/// whole chain and a one-minute timeout. A failed rebuild makes the result false, and statuses
	/// of only RevocationStatusUnknown pass.
	/// </summary>
	public bool MyRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
	{
		bool isOk = true;
		if ((sslPolicyErrors & ~SslPolicyErrors.RemoteCertificateChainErrors) != SslPolicyErrors.None)
		{
			return false;
		}
		// If there are errors in the certificate chain, look at each error to determine the cause.
		if (sslPolicyErrors != SslPolicyErrors.None)
		{
			for (int i = 0; i < chain.ChainStatus.Length; i++)
			{
				if (chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown)
				{
					chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
					chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
					chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
					chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
					bool chainIsValid = chain.Build((X509Certificate2)certificate);
					if (!chainIsValid)
					{
						isOk = false;
					}
				}
			}
		}
		return isOk;
	}

	/// <summary>
	/// The rect size scaled by lossyScale is centred on transform.position, treating that position
	/// as screen pixels. For example, a 400×300 rect at scale 2 at (960, 540) gives x 560, y 240
	/// and size 800×600.
	/// </summary>
	public static Rect RectTransformToScreenSpace(RectTransform transform)
    {
		Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
		return new Rect((Vector2)transform.position - (size * 0.5f), size);
    }
}
