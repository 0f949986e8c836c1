/*
 * Plays a white flash. Flash shows the image at full opacity, and Update lowers the alpha to zero
 * over length seconds. FinishFlash then hides the image and sends GetSharePreview up the
 * hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotFlash : MonoBehaviour {

    public float length = 1.0f;

    private Image thisImage;
    private float alpha;
    private bool animationInProgress;

    /// <summary>
    /// The Image component is looked up on first use and then cached.
    /// </summary>
    private Image ThisImage
    {
        get
        {
            if (null == thisImage)
            {
                thisImage = gameObject.GetComponent<Image>();
            }
            return thisImage;
        }
    }

    private float Alpha
    {
        get { return alpha; }

        set
        {
            alpha = value;
            // The color is always white, and only the alpha changes.
            ThisImage.color = new Color(1, 1, 1, alpha);
        }
    }

    public void Flash()
    {
        ThisImage.enabled = true;
        animationInProgress = true;
        Alpha = 1.0f;
    }
	
	// Update is called once per frame
	private void Update () {
	    if (animationInProgress)
	    {
	        // The alpha drops by the frame time divided by length. With length 1 at 60 fps, that
	        // is about 1/60 per frame, so roughly 60 frames.
	        Alpha -= Time.deltaTime / length;
	        if (Alpha <= 0)
	        {
	            FinishFlash();
	        }
	    }
	}

    public void FinishFlash()
    {
        ThisImage.enabled = false;
        animationInProgress = false;
        // Every call requests a share preview, including direct calls made while no flash is
        // running.
        gameObject.SendMessageUpwards("GetSharePreview");
    }
}
