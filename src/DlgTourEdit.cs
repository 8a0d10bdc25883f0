/*
 * A tour edit dialog that reads and writes its fields through child UI components: labels for the
 * title, description and photo number, and ReefButtonStateChange components whose integer states
 * hold challenge, dive time and entry. _Initialize walks the direct children of this transform and
 * stores, by child name, the inner objects that the properties later read. tourName calls it first
 * if _initialized is false, while the other properties expect their fields to be set already. The
 * save and photo handlers only log a message.
 */
using UnityEngine;
using Logger = WbTools.Logger;

public class DlgTourEdit : DlgReefObjectEdit
{
    /// <summary>
    /// goPhotoNr is not set by _Initialize, so it has to be assigned from outside before
    /// tourPhotoNr is used.
    /// </summary>
    public UILabel              goPhotoNr;
    public GameObject           goTitle;
    public GameObject           goDescription;
    public GameObject           goChallenge;
    public GameObject           goDivetime;
    public GameObject           goEntry;

    // ---------------
    // protected variables and functions
    // ---------------

    protected enum State
    {
        Normal,
        Disabled
    }

    /// <summary>
    /// Starts at Normal, the enum's default value 0, so calling _SetState(State.Normal) on a fresh
    /// instance changes nothing.
    /// </summary>
    protected State         _state;
    protected GameObject    _iconObject;

    // ---------------
    // interface
    // ---------------

    public new string tourName
    {
        // Runs _Initialize lazily so goTitle is looked up even when this property is the first
        // thing used; the setter does the same.
        get
        {
            if (!_initialized)
            {
                _Initialize();
            }

            UILabel lbl = goTitle.GetComponent<UILabel>();
            return lbl.text;
        }

        set
        {
            if (!_initialized)
            {
                _Initialize();
            }

            UILabel lbl = goTitle.GetComponent<UILabel>();
            lbl.text = value;
        }
    }

    public string tourText
    {
        get
        {
            // Unlike tourName, this does not call _Initialize: if goDescription is still null or
            // has no UILabel, the getter returns an empty string and the setter drops the value.
            if (goDescription != null && goDescription.GetComponent<UILabel>() != null)
            {
                return goDescription.GetComponent<UILabel>().text;
            }
            return string.Empty;
        }
        set
        {
            if (goDescription != null && goDescription.GetComponent<UILabel>() != null)
            {
                UILabel lbl = goDescription.GetComponent<UILabel>();
                lbl.text = value;
            }
        }
    }

    public string tourPhotoNr
    {
        get
        {
            return goPhotoNr.text;
        }
        set
        {
            goPhotoNr.text = value;

        }
    }

    public int tourChallenge
    {
        get
        {
            // The challenge level is the integer state reported by the ReefButtonStateChange
            // component; tourDivetime and tourEntry use the same pattern on their own objects.
            ReefButtonStateChange rbsc = goChallenge.GetComponent<ReefButtonStateChange>();
            return rbsc.getCurrentState();
        }
        set
        {
            ReefButtonStateChange rbsc = goChallenge.GetComponent<ReefButtonStateChange>();
            rbsc.setCurrentState(value);
        }
    }

    public int tourDivetime
    {
        get
        {
            ReefButtonStateChange rbsc = goDivetime.GetComponent<ReefButtonStateChange>();
            return rbsc.getCurrentState();
        }
        set
        {
            ReefButtonStateChange rbsc = goDivetime.GetComponent<ReefButtonStateChange>();
            rbsc.setCurrentState(value);
        }
    }

    public int tourEntry
    {
        get
        {
            ReefButtonStateChange rbsc = goEntry.GetComponent<ReefButtonStateChange>();
            return rbsc.getCurrentState();
        }
        set
        {
            ReefButtonStateChange rbsc = goEntry.GetComponent<ReefButtonStateChange>();
            rbsc.setCurrentState(value);
        }
    }

    public void OnSaveButClick()
    {
        Debug.Log("DlgTourEdit Save Button pressed");
    }

    public void OnSaveWrittenText()
    {
        Debug.Log("Written Text saved");
    }

    public void OnAddPhoto()
    {
        Debug.Log("Add Photo Button");
    }

    protected void _ToggleSpriteActiveState(GameObject spriteObject, bool active)
    {
        // SetActive is called only when the state differs, so repeated calls with the same value
        // do nothing.
        if (spriteObject.activeSelf != active)
        {
            spriteObject.SetActive(active);
        }
    }

	protected virtual void _SetState(State state)
    {
        // A request for the current state is ignored; only State.Normal has a visual effect (it
        // activates the icon), while Disabled only records the new state.
        if (_state != state)
        {
            GUIConfig conf = GUIConfig.instance;
            switch (state)
            {
                case State.Normal:
                    _ToggleSpriteActiveState(_iconObject, true);
                    break;
            }
            _state = state;
        }
    }

    protected override void _Initialize()
    {
        // Only direct children are visited. Each named container (Title, Description, Specs) is
        // searched for its inner element by name, other children are skipped, and a missing
        // container leaves its field with its previous value.
        foreach (Transform t in transform)
        {
            string treffName = t.gameObject.name;

            switch (treffName)
            {
                case "Title":
                    this.goTitle = _FindChildByName(t.gameObject, "Content");                 
                    break;

                case "Description":
                    this.goDescription = _FindChildByName(t.gameObject, "Content");
                    break;

                case "Specs":
                    this.goDivetime = _FindChildByName(t.gameObject, "Duration");
                    this.goEntry = _FindChildByName(t.gameObject, "StartingPoint");
                    this.goChallenge = _FindChildByName(t.gameObject, "Difficulty");
                    break;

                default:
                    break;
            }
        }

        // Set even if some children were not found, so tourName will not retry the lookup later.
        _initialized = true;
    }
}
