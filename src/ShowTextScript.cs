/*
 * Shows a status string in one Text that starts blank and survives scene loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowTextScript :Singleton<ShowTextScript>  
{



	public Text text;
	
	void Awake () 
	{
		text.text = string.Empty;
		DontDestroyOnLoad(gameObject);
	}
	
	public void ShowText(string _str)
	{
		text.text = _str;
	}



	
}
