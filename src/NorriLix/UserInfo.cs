/*
 * One ranking entry: a player's id, names, score and picture, filled in by Social.
 */
using UnityEngine;

namespace NorriLix
{
	public class UserInfo
	{
		public string id;
		public string firstName;
		public string lastName;
		public int score;
		public Texture2D picture;

		public void SetPicture(Texture2D _picture)
		{
			picture = _picture;
		}
	}
}
