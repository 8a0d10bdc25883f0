/*
 * Owns four HUD elements and applies fades and screen-size layout to them from Update. The static
 * UpdateSettings and Show only record a request. The next Update of the instance in mInst passes
 * the size to every element once and moves alphaNew toward the alpha target.
 */
using UnityEngine;

public class HudControl : MonoBehaviour
{
	public HudElement joystickLeft;
	public HudElement joystickRight;
	public HudElement joystickRightArrow;
	public HudElement settings;
	public float alpha = 1.0f;
	private float alphaNew = 0.0f;

	public static HudControl mInst = null;
	public static bool needUpdateSettings = true;
	public static Vector2 updateSize = Vector2.zero;

	void Start()
	{
		mInst = this;
	}

	void Update()
	{
		if(alpha != alphaNew)
		{
			settings.setAlpha(1);
			// Example: with alphaNew 0, target 1 and mDT 0.02, one frame brings alphaNew to 0.02.
			alphaNew = Mathf.Lerp(alphaNew, alpha, WbDivingController.mDT);
			
			// While a fade runs, the joysticks get alpha 0, which disables them, whatever the
			// target is.
			float a = 0;
			joystickLeft.setAlpha(a);
			joystickRight.setAlpha(a);
			joystickRightArrow.setAlpha(a);
		}

		if(needUpdateSettings && mInst != null)
		{
			joystickLeft.UpdateSettings(updateSize);
			joystickRight.UpdateSettings(updateSize);
			joystickRightArrow.UpdateSettings(updateSize);
			settings.UpdateSettings(updateSize);
			needUpdateSettings = false;
		}
	}

	public static void UpdateSettings(Vector2 size)
	{
		updateSize = size;
		needUpdateSettings = true;
	}

	public static void Show(bool val)
	{
		if(mInst != null)
		{
			mInst.ShowIntern(val);
		}
	}

	public void ShowIntern(bool val)
	{
		alpha = val ? 1 : 0;
	}

	public static HudElement getJoystickRightArrow()
	{
		return mInst.joystickRightArrow;
	}

	public static Rect getSettingsRect()
	{
		return mInst.settings.getRect();
	}

	public static Rect getJoystickLeftRect()
	{
		return mInst.joystickLeft.getRect();
	}

	public static Rect getJoystickRightRect()
	{
		return mInst.joystickRight.getRect();
	}
}
