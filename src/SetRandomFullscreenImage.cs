/*
 * Shows a full-screen background picture, drawn at random from numbered textures in
 * Resources/BackgroundImages, together with a loading tip, and hides it again. The chosen index
 * and the loaded texture are static, so every instance and later scenes share one picture until it
 * is rerolled. Show, and Start in scenes after index 1, turn the diving joysticks off while the
 * picture is up. Hide turns both joysticks back on only in scene 3.
 */
using UnityEngine;

public class SetRandomFullscreenImage : MonoBehaviour
{
	#region folder ids
	private const string IMG_NAME = "Background_pic_";

	private string ImageNamePattern
	{
		get
		{
			return ".*" + IMG_NAME + ".*\\.jpg$";
		}
	}
	#endregion folder ids

	public static int IMG_COUNT = 4;
	/// <summary>
	/// -1 means no picture has been chosen yet. LoadImage rerolls on it only when asked to update.
	/// </summary>
	public static int currentImage = -1;
	public UITexture screenTexture;


	private string backgroundImagesFolder = "Assets/Resources/BackgroundImages";
	private static int repetitionCount;
	private InputController inputController;
	private static Texture2D currentBackgroundPic;
	private static AppController appController;

	void Awake()
	{
		// Only scene 0 or 1 picks a picture here when none is chosen. Later scenes reuse the
		// static index.
		LoadImage(Application.loadedLevel <= 1);
	}

	public void Start()
	{
		GameObject goDivingJoystick = GameObject.Find("Diving Tool");

		if (goDivingJoystick != null)
		{
			inputController = goDivingJoystick.GetComponent<InputController>();
		}

		if (Application.loadedLevel > 1)
		{
			if (inputController != null)
			{
				inputController.ChangeJoystickState(InputController.JoystickState.NONE);
			}

			screenTexture.gameObject.SetActive(true);
			LoadingScreenTipManager.ShowLoadingScreenTip();
		}
	}

	public void Hide()
	{
		if (inputController != null && Application.loadedLevel == 3)
		{
			inputController.ChangeJoystickState(InputController.JoystickState.BOTH);
		}

		if (screenTexture == null && Debug.isDebugBuild)
			Debug.LogWarning("'screenTexture' is null");

		screenTexture.gameObject.SetActive(false);
	}

	public void Show()
	{

		// The count is shared by all instances. The first Show keeps the current picture; each
		// later one rerolls and resets the count to 1.
		repetitionCount++;

		if (repetitionCount > 1)
		{
			// prevent from showing the same image multiple times
			ReRollImage();
			repetitionCount = 1;
		}

		LoadImage(false);

		if (inputController != null)
		{
			inputController.ChangeJoystickState(InputController.JoystickState.NONE);
		}


		screenTexture.gameObject.SetActive(true);
		LoadingScreenTipManager.ShowLoadingScreenTip();
	}

	public void ReRollImage()
	{
		// The int overload of Range excludes its maximum, so with IMG_COUNT 4 this yields 1 to 4.
		currentImage = UnityEngine.Random.Range(1, IMG_COUNT + 1);
		LoadingScreenTipManager.RandomizeTip();
	}

	public void LoadImage(bool update = false)
	{
		if (currentImage < 0 && update) ReRollImage();

		// Index 3 becomes Background_pic_03. This name is compared with the cached texture's name
		// below.
		string imgName = IMG_NAME + currentImage.ToString().PadLeft(2, '0');

		// The texture is reloaded only when none is cached or it is not the current index's. The old
		// texture is destroyed first so only one stays in memory.
		if (currentBackgroundPic == null || currentBackgroundPic.name != imgName)
		{
			if (currentBackgroundPic != null)
			{
				// The true flag lets DestroyImmediate destroy an asset loaded from Resources,
				// which it otherwise refuses.
				DestroyImmediate(currentBackgroundPic, true);
			}

			if (Debug.isDebugBuild) Debug.Log("Loading background image: " + imgName);

			currentBackgroundPic = Resources.Load("BackgroundImages/" + imgName) as Texture2D;
		}

		screenTexture.mainTexture = currentBackgroundPic;
	}

}
