/*
 * Picks a mobile camera controller for an app state, but every branch, including RegionMap and
 * GuidanceTool, returns null.
 */
using UnityEngine;

public class InputController_Mobile {

	public static ICameraController GetController (AppController.AppState appState, InputController inputController) {

		AppController.AppState currAppState = appState;

		switch (currAppState) {
			case AppController.AppState.RegionMap:
				return null;

			case AppController.AppState.GuidanceTool:
				return null;

			default:
				return null;
		}
	}
}
