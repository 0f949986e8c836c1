/*
 * Writes a string into the Text on a child named "Number". The child is looked up again on every
 * call.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsLineEntry : MonoBehaviour 
{
	public void SetValue(string s)
	{
		var textComponent = transform.Find("Number").gameObject.GetComponent<Text>();
		textComponent.text = s;
	}
}
