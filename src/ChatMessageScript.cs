/*
 * Formats one chat row as "name: message", using "Me" when the sender is the current user.
 */
using NorriLix;
using UnityEngine;
using UnityEngine.UI;

public class ChatMessageScript : MonoBehaviour {

	public Text text;

	public void ShowText(ChatHistoryData _data) {
		string name = _data.firstName;
		if (_data.sender == NorriLix.Social.UserID) {
			name = "Me";
		}

		text.text = name + ": " + _data.message;
	}
}
