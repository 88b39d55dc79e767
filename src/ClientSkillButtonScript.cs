/*
 * Shows the icon of the item the player picked up, looked up by sprite name, and clears it when
 * the item is used, playing a sound each time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ClientSkillButtonScript : Singleton<ClientSkillButtonScript>
{
	public Image itemImg;
	public List<Sprite> itemSprList = new List<Sprite>();
	Dictionary<string, Sprite> idToItemSprDic = new Dictionary<string, Sprite>();
	
	public void SetItemImg (string _id)
	{	
		// Builds the lookup lazily on first use; two sprites with the same name would make Add
		// throw.
		SetupData ();

		if (idToItemSprDic.ContainsKey (_id)) {
			itemImg.sprite = idToItemSprDic [_id];
			itemImg.gameObject.SetActive (true);

			ClientSoundManager.Instance.PickItem ();
		} else {
			itemImg.sprite = null;
			itemImg.gameObject.SetActive (false);
		}
	}

	public void ClearImg (){
		itemImg.sprite = null;
		itemImg.gameObject.SetActive (false);

		ClientSoundManager.Instance.UseItem ();
	}

	void SetupData(){
		if (idToItemSprDic.Count > 0) {
			return;
		}

		foreach (var item in itemSprList) {
			idToItemSprDic.Add(item.name, item);
		}
	}
}
