/*
 * Fades a logo in on a splash scene, then loads scene index 1 in the background. ShowTheLogo
 * raises alphaCounter and the image alpha by alphaFadingDelta every alphaPauseFadingDelta seconds
 * until alphaCounter reaches 0.6. It then starts LoadGameScene, which runs a second stepping
 * coroutine toward 1 while the load proceeds. The object destroys itself once loading is done.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoadingController : MonoBehaviour
{

    public Image RenvoBexLogo;
    private float alphaCounter = 0;
    private float alphaCounterMax = 1; //1 = 100%
    /// <summary>
    /// This threshold is compared with alphaCounter, not the image alpha. With the defaults 0.0005
    /// and 0.05 s, it is reached after 1200 steps, about 60 seconds. By then the image, which
    /// started at 0.1, is near 0.7.
    /// </summary>
    private float alphaCounterFadingBeforeLoadingDelta = 0.6f;

    public float alphaFadingDelta = 0.0005f;
    public float alphaPauseFadingDelta = 0.05f;

	void Awake () 
    {

        RenvoBexLogo.enabled = true;

        Color alpha = RenvoBexLogo.color;
        // The logo starts at 10% opacity rather than fully transparent.
        alpha.a = 0.1f;
        RenvoBexLogo.color = alpha;

        StartCoroutine(ShowTheLogo(alphaPauseFadingDelta));
	}

    void ChangeLogoAlpha()
    {

        Color displayedAlpha = RenvoBexLogo.color;
        if (displayedAlpha.a < alphaCounterMax)
        {
            displayedAlpha.a += alphaFadingDelta;
            RenvoBexLogo.color = displayedAlpha;

            // Once alpha passes 0.9 it jumps straight to 1, so the last part of the fade is
            // skipped.
            if (RenvoBexLogo.color.a > 0.9f)
            {
                displayedAlpha.a = 1;
                RenvoBexLogo.color = displayedAlpha;
            }
        }

    }

    IEnumerator ShowTheLogo(float waitTime)
    {

        while (alphaCounter < alphaCounterFadingBeforeLoadingDelta)
        {
            yield return new WaitForSeconds(waitTime);
            alphaCounter += alphaFadingDelta;
            ChangeLogoAlpha();
        }

        // The loop only exits once this holds, so the scene load always starts here.
        if (alphaCounter >= alphaCounterFadingBeforeLoadingDelta)
        {
            StartCoroutine(LoadGameScene());
        }
    }

    IEnumerator ShowTheLogoWhileLoading(float waitTime)
    {
        while (alphaCounter < alphaCounterMax)
        {
            yield return new WaitForSeconds(waitTime);
            alphaCounter += alphaFadingDelta;
            ChangeLogoAlpha();
        }
    }

    IEnumerator LoadGameScene()
    {

        AsyncOperation async = Application.LoadLevelAsync(1);

        // Runs alongside the wait loop below. Destroying the GameObject at the end stops it if it
        // is still going.
        StartCoroutine(ShowTheLogoWhileLoading(alphaPauseFadingDelta));

        while (!async.isDone)
        {
            yield return null;
        }

        Destroy(gameObject);
    }
}
