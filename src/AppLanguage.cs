/// <summary>
/// A language offered on the server settings screen.
/// </summary>
public class AppLanguage
{
	public string isoCode;
	public string languageName;
	public bool isTest;   // loads translations/test/<iso>.json
}
