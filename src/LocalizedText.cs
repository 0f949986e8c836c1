using UnityEngine.UI;

/// <summary>
/// A Text translated by key: on enable and on every language update it shows
/// Localizer.Instance.Get(key, its original text). Without a key it keeps whatever is set.
/// </summary>
public class LocalizedText : Text
{
	public string key;

	private string fallback;

	protected void OnEnable()
	{
		Localizer.Instance.updateLocalizationEvent += Localize;
		Localize();
	}

	protected void OnDisable()
	{
		Localizer.Instance.updateLocalizationEvent -= Localize;
	}

	private void Localize()
	{
		if (string.IsNullOrEmpty(key)) return;
		if (fallback == null) fallback = text;
		text = Localizer.Instance.Get(key, fallback);
	}
}
