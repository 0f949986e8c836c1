/*
 * Sets the language code and starts the payment, social and help desk wrappers. It then loads
 * remote config in a nested chain: pack lists, then bots, then a translation file, falling back to
 * the default language file when the first translation request errors. The displayed percent rises
 * at each step and never goes down. OnCompleteLoading runs after the translation step whether or
 * not a file loaded, and it asks a parent to start the game only outside the editor and outside
 * debug builds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;

public class PreloadScreenController : ScreenBaseController
{
	public Text txtPercent;
	public List<GameObject> objectPoolPreCreatedElements;

	private int percentLoaded;
	private string translationFilename;
	private string defaultOrFallbackIso = "en"; // This kind of variable should only be defined heere. If we need to translation something in another screen, we should use Locaizer class' Get method.
	
	private void OnEnable()
	{
		#region initialize Language Variables
		
		// The editor always starts from the default code; devices use the system code.
		string initLanguageISO = Application.isEditor ? defaultOrFallbackIso : LocalizedISO.Code;
		
		// Checks whether a chosen language has already been 
		// previously specified in editor and assign it to Accessor.Data.languageISOCode
		if(ServerSettingsScreenController.chosenLanguage == null)
		{
			Accessor.Data.languageISOCode = initLanguageISO.ToLower(); 
		}
		else
		{
			// A chosen language's code is used as given, without lowercasing.
			Accessor.Data.languageISOCode = ServerSettingsScreenController.chosenLanguage.isoCode;	
		}
		
		// Prepares the initial translation filename and abort test filepath if not needed
		PrepareTranslationFilename(Accessor.Data.languageISOCode);
		
		#endregion
		
		SetPercent(0, 0);
		
		ObjectPool.AddRangeToList(objectPoolPreCreatedElements);
		PaymentWrapper.Init();

		SocialWrapper.Init();

		HelpDeskWrapper.Init();
		HelpDeskWrapper.ratedSuccessfulEvent += OnRatedSuccessful;

		W3Wrapper.Run("https://cdn.example/config/lanrilix-universe/packlists.json", (wwwPackList) => {
			Accessor.Data.packlists = JsonConvert.DeserializeObject<Packlists>(wwwPackList.text);
			
			SetPercent(25);
			
			W3Wrapper.Run("https://cdn.example/config/lanrilix-universe/bots.json", (wwwBots) => {
				BotsManager.Instance.Init(wwwBots.text);
				
				SetPercent(42);
				
				
				W3Wrapper.Run("https://cdn.example/config/lanrilix-universe/translations/" + translationFilename, (wwwLocalized) => {
					SetPercent(89);

					if(string.IsNullOrEmpty(wwwLocalized.error))
					{
						Localizer.Instance.ApplyData(JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwLocalized.text));
						OnCompleteLoading();
					}
					else
					{
						// The fallback skips the test prefix, so a failed test file falls back to
						// the regular default file.
						PrepareTranslationFilename(defaultOrFallbackIso, true);
						
						W3Wrapper.Run("https://cdn.example/config/lanrilix-universe/translations/" + translationFilename, (wwwLocalizedEN) => {
							if(string.IsNullOrEmpty(wwwLocalizedEN.error))
							{
								Localizer.Instance.ApplyData(JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwLocalizedEN.text));
							}
							
							// Loading completes even if the fallback file also fails, in which
							// case no translation data is applied.
							OnCompleteLoading();
						});
					}
					
				});	
			});
		});
	}
	
	private void OnCompleteLoading()
	{
		SetPercent(98);
		
		CustomDebug.Log("Preloading::Complete");
		
		if(!Application.isEditor && !Debug.isDebugBuild)
		{
			SendMessageUpwards("RunGameWithConfig", new GameServiceConfig("game-server.example", true));
		}
	}
	
	private void OnDestroy() {
		// Removes the handler added in OnEnable.
		HelpDeskWrapper.ratedSuccessfulEvent -= OnRatedSuccessful;
	}

	public void SetPercent(float f, float pre = 0)
	{
		int percent = (int) (f + pre);
		
		// Keeps the highest value seen, capped at 100: at 42, SetPercent(25) leaves 42, and
		// SetPercent(150) shows 100.
		percentLoaded = Mathf.Min(percent > percentLoaded ? percent : percentLoaded, 100);
		txtPercent.text = percentLoaded + "%";
	}

	private void OnRatedSuccessful()
	{
		PlayerPrefsWrapper.RatedSuccessful = true;
	}
	
	private void PrepareTranslationFilename(string iso, bool isFallback = false)
	{
		// Also overwrites languageISOCode, so after a fallback the stored code is the default one.
		Accessor.Data.languageISOCode = iso;
		translationFilename = iso;
		
		// Checks whether the chosen language is a test language for use in the Editor
		if(ServerSettingsScreenController.chosenLanguage != null && ServerSettingsScreenController.chosenLanguage.isTest && !isFallback)
		{
			// E.g. a test language with code fr loads test/fr.json.
			translationFilename = "test/" + translationFilename;
		}
		
		translationFilename += ".json";
	}
}
