/*
 * Fills one row of a ranking display with a driver's picture, name and score, or blanks it. Both
 * methods look up the children "Name_Text", "Score_Text" and "ImageFB" when any of the three
 * references is unset.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubRank : MonoBehaviour
{
	public Image profilePicture;
	public Text name;
	public Text score;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SetUI (ClientData _driverData, int _score)
	{
		if (name == null || score == null || profilePicture == null) {
			name = transform.FindChild("Name_Text").GetComponent<Text>();
			score = transform.FindChild("Score_Text").GetComponent<Text>();
			profilePicture = transform.FindChild("ImageFB").GetComponent<Image>();
		}

		// With a null driver only the score changes. "N0" formats with group separators and no
		// decimals, for example 12345 as "12,345" under an English culture.
		if (_driverData != null) {
			Debug.Log(_driverData.userName + "/" +_score);
			profilePicture.sprite = _driverData.picture.ConvertToSpr ();
			name.text = _driverData.userName;
		}
		Debug.Log(_score);
		score.text = _score.ToString("N0");
	}

	/// <summary>
	/// Only the name and score text are blanked; the picture keeps its current sprite.
	/// </summary>
	public void ResetUI() {
		if (name == null || score == null || profilePicture == null) {
			name = transform.FindChild("Name_Text").GetComponent<Text>();
			score = transform.FindChild("Score_Text").GetComponent<Text>();
			profilePicture = transform.FindChild("ImageFB").GetComponent<Image>();
		}
		name.text = string.Empty;
		score.text = string.Empty;
	}
}
