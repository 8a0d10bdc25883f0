// Stand-in for NGUI's UISlider: a progress bar the user drags (the value is all there is here).
public class UISlider : UIProgressBar
{
}
