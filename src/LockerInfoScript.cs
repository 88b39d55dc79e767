/*
 * Shows one client in a locker slot: SetInfo fills the name and car sprite at once, then Update
 * checks each frame for the client's picture texture and turns it into a sprite when it arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockerInfoScript : MonoBehaviour {

	public Image fbImage;
	public Image carImage;
	public Text nameText;

	public ClientData clientData;

	private bool isShowPic = false;

	// Use this for initialization
	void Start () {
		// Both images stay invisible until they are given content.
		carImage.color = Color.clear;
		fbImage.color = Color.clear;
	}

	public void SetInfo(ClientData _clientData)
	{
		clientData = _clientData;
		nameText.text =  clientData .userName;
		carImage.sprite = LockerRoomCarData.Instance .GetSpriteById(clientData .carId);
		carImage.color = Color.white;
		isShowPic = true;
	}

	
	// Update is called once per frame
	void Update () {
		if (isShowPic)
			if(clientData.picture !=null)
			{
			fbImage.sprite = 
				Sprite.Create(clientData.picture,
				              new Rect(0,0,clientData.picture.width,clientData.picture.height),
				              Vector2.zero);
			fbImage.color = Color.white;
			// Clearing the flag stops the sprite being rebuilt every frame.
			isShowPic = false;
		}


	}
}
