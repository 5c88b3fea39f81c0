using UnityEngine;
using UnityEngine.UI.Extensions;

/// <summary>
/// Logs the name of any href clicked in the TextPic on the same object. It subscribes while the
/// component is enabled and unsubscribes when it is disabled.
/// </summary>
public class testHref : MonoBehaviour
{
	public TextPic textPic;

	void Awake () 
	{
		textPic = GetComponent<TextPic>();
	}

	void OnEnable()
	{
		textPic.onHrefClick.AddListener(OnHrefClick);
	}

	void OnDisable()
	{
		textPic.onHrefClick.RemoveListener(OnHrefClick);
	}

	void OnHrefClick(string hrefName)
	{
		Debug.Log("Click on the " + hrefName);
	}

}
