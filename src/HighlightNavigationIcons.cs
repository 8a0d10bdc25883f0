/*
 * Highlights on-screen arrow and mouse icons to mirror player input. Each frame the Horizontal and
 * Vertical axes choose the active or inactive sprite for each arrow, and an InputController event
 * toggles the mouse icon. Inactive sprite names are read from the sprites as they are at Start, so
 * the scene must set them to their inactive look; active names come from the public fields.
 */
using UnityEngine;

public class HighlightNavigationIcons : MonoBehaviour {

    public UISprite arrowUp, arrowDown, arrowRight, arrowLeft, mouse;
    public string arrowUpActive, arrowDownActive, arrowRightActive, arrowLeftActive, mouseActive;

    public InputController inputController;

    /// <summary>
    /// Filled in Start from the sprites' initial names and used to restore each icon when its
    /// direction is released.
    /// </summary>
    string arrowUpInactive, arrowDownInactive, arrowRightInactive, arrowLeftInactive, mouseInactive;

	// Use this for initialization
	void Start () {
        //get the names of the inactive sprites
        arrowDownInactive = arrowDown.spriteName;
        arrowUpInactive = arrowUp.spriteName;
        arrowRightInactive = arrowRight.spriteName;
        arrowLeftInactive = arrowLeft.spriteName;
        mouseInactive = mouse.spriteName;

        inputController.OnMouseInNavigationMode_PC += OnMouseNavigation;
	}

    void Destroy()
    {
        inputController.OnMouseInNavigationMode_PC -= OnMouseNavigation;
    }
	
	// Update is called once per frame
	void Update () {
        float vertical = Input.GetAxis("Vertical");
        float horizontal = Input.GetAxis("Horizontal");

        // Only the sign of each axis matters: positive horizontal lights the right arrow, negative
        // the left, zero neither, and vertical works the same for up and down. Both arrows of an
        // axis are set every frame, so releasing a key restores the inactive sprite.
        if(horizontal > 0)
        {
            HighlightLeft(false);
            HighlightRight(true);
        }
        else if(horizontal < 0)
        {
            HighlightLeft(true);
            HighlightRight(false);
        }
        else
        {
            HighlightLeft(false);
            HighlightRight(false);
        }

        if (vertical > 0)
        {
            HighlightUp(true);
            HighlightDown(false);
        }
        else if (vertical < 0)
        {
            HighlightDown(true);
            HighlightUp(false);
        }
        else
        {
            HighlightDown(false);
            HighlightUp(false);
        }

    }

    /// <summary>
    /// Called through the InputController event with whether mouse navigation is active.
    /// </summary>
    public void OnMouseNavigation(bool active)
    {
        if (active)
        {
            mouse.spriteName = mouseActive;
        }
        else
        {
            mouse.spriteName = mouseInactive;
        }
    }

    public void HighlightLeft(bool active)
    {
        if (active)
        {
            arrowLeft.spriteName = arrowLeftActive;
        }
        else
        {
            arrowLeft.spriteName = arrowLeftInactive;
        }
    }

    public void HighlightRight(bool active)
    {
        if (active)
        {
            arrowRight.spriteName = arrowRightActive;
        }
        else
        {
            arrowRight.spriteName = arrowRightInactive;
        }
    }

    public void HighlightUp(bool active)
    {
        if (active)
        {
            arrowUp.spriteName = arrowUpActive;
        }
        else
        {
            arrowUp.spriteName = arrowUpInactive;
        }
    }

    public void HighlightDown(bool active)
    {
        if (active)
        {
            arrowDown.spriteName = arrowDownActive;
        }
        else
        {
            arrowDown.spriteName = arrowDownInactive;
        }
    }


}
