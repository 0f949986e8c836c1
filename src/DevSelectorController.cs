/*
 * Developer screen whose buttons jump straight to the summary, server settings or main menu
 * screens through the screen view manager; the defeat and draw buttons only log a message.
 */
using UnityEngine;

public class DevSelectorController : ScreenBaseController 
{
	void OnEnable()
	{
	}

    public void OnClickSummaryScreenWin()
    {
        // Opens the summary screen without setting up any result data first.
        Accessor.ScreenViewManager.Show<SummaryScreenController>();
    }
    
	public void OnClickSummaryScreenDefeat()
	{
		Debug.Log ("OnClickSummaryScreenDefeat needs implementation");
	}

	public void OnClickSummaryScreenDraw()
	{
		Debug.Log ("OnClickSummaryScreenDraw needs implementation");
	}
	public void OnClickServerScreen()
	{
		Accessor.ScreenViewManager.Show<ServerSettingsScreenController> ();
	}
	public void OnClickMainMenuScreen()
	{
		Accessor.ScreenViewManager.Show<MainMenuScreenController>();
	}
	
}
