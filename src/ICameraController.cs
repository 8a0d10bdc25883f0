/// <summary>
/// Marks a camera controller (AbstractCameraController) that InputController_Mobile hands out.
/// </summary>
public interface ICameraController
{
}
