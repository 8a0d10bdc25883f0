/*
 * Empty camera controller base that gives subclasses a protected input controller field.
 */
using UnityEngine;

public class AbstractCameraController : ICameraController {

	protected InputController controller;

	public AbstractCameraController () {

	}

}
