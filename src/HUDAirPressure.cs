/*
 * Each frame fills this object's UISprite to the remaining air-tank fraction from
 * WbDivingController, and writes the remaining pressure to an optional label.
 */
using UnityEngine;

public class HUDAirPressure : MonoBehaviour
{
    public UILabel AirPressureLabel;
    public float AirPressureRatio = 1.0f;

	// Update is called once per frame
	void Update ()
	{
		#region UISprite
        UISprite uiSprite = GetComponent<UISprite>();
        if (uiSprite)
        {
            AirPressureRatio = WbDivingController.getAirTankLevel();
            uiSprite.fillAmount = AirPressureRatio;
        }
        #endregion

		#region UILabel
        if (AirPressureLabel)
        {
            // The fraction times the initial pressure, rounded down: a ratio of 0.5 with 200 shows
            // 100. An empty tank turns the label red.
            AirPressureLabel.text = Mathf.FloorToInt(AirPressureRatio * WbDivingController.initialAirTankPressure).ToString();
            if (AirPressureRatio <= 0)
            {
                AirPressureLabel.color = Color.red;
            }
        }
        #endregion
	}
}
