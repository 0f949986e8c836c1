/*
 * Start fills the host and port fields with their defaults and adds one language button for each
 * AppLanguage in languages. OnClickStart turns the two fields into a GameServiceConfig, shows the
 * preload screen and checks it every preloadPollSecs. Once the screen's percent text reads at
 * least 98, RunGameWithConfig is sent upwards from the preload screen's object. The checks also
 * stop for good as soon as another screen has become current.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// First screen of editor and debug builds: the translation language and the game server's host
/// and port. Start shows the preload screen, which stops at 98% in these builds, and sends
/// RunGameWithConfig with this server once it got there.
/// </summary>
public class ServerSettingsScreenController : ScreenBaseController
{
	/// <summary>
	/// Nothing in this class assigns it; while it is null, OnClickStart's log line leaves the
	/// language out.
	/// </summary>
	public static AppLanguage chosenLanguage;

	public Transform langButtonsContainer;
	public List<Button> langButtons = new List<Button>();
	public GameObject languageButtonTemplate;
	public List<AppLanguage> languages = new List<AppLanguage>();

	public InputField hostInput;
	public InputField portInput;
	public string defaultHost = "127.0.0.1";
	public int defaultPort = 8080;
	public float preloadPollSecs = 0.1f;

	private const int PRELOAD_DONE_PERCENT = 98;

	void Start()
	{
		hostInput.text = defaultHost;
		portInput.text = defaultPort.ToString();
		foreach (AppLanguage language in languages)
		{
			// Each copy is switched on before LanguageButton.Init receives this controller and its
			// language.
			GameObject go = Instantiate(languageButtonTemplate);
			go.SetActive(true);
			go.GetComponent<LanguageButton>().Init(this, language);
		}
	}

	public void SetLanguageButtonsActive()
	{
		foreach (Button button in langButtons)
		{
			button.interactable = true;
		}
	}

	public void OnClickStart()
	{
		int port;
		// A port that doesn't parse, such as "80a" or an empty field, falls back to defaultPort.
		if (!int.TryParse(portInput.text, out port)) port = defaultPort;
		string host = string.IsNullOrEmpty(hostInput.text) ? defaultHost : hostInput.text.Trim();
		var config = new GameServiceConfig(host, port);
		CustomDebug.Log("Starting with game server " + host + ":" + port + (chosenLanguage != null ? " in " + chosenLanguage.isoCode : string.Empty));

		// Show must come first, because the check below stops as soon as the preload screen isn't
		// the current controller.
		Accessor.ScreenViewManager.Show<PreloadScreenController>();
		RunWhenPreloaded(Accessor.ScreenViewManager.GetController<PreloadScreenController>(), config);
	}

	private void RunWhenPreloaded(PreloadScreenController preload, GameServiceConfig config)
	{
		// Each check schedules the next one, so there is one check per preloadPollSecs with no
		// overall time limit.
		Wait.Run(preloadPollSecs, () => {
			if (Accessor.ScreenViewManager.CurrentController != preload) return;
			int percent;
			// "98%" trims to 98 and passes. Text that doesn't parse just waits for the next check.
			if (int.TryParse(preload.txtPercent.text.TrimEnd('%'), out percent) && percent >= PRELOAD_DONE_PERCENT)
			{
				// Nothing is scheduled after this, so the message is sent only once.
				preload.SendMessageUpwards("RunGameWithConfig", config);
			}
			else
			{
				RunWhenPreloaded(preload, config);
			}
		});
	}
}
