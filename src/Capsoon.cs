/*
 * Shows one user's name, score and profile picture. SetUI fills the text at once and flags the
 * picture for loading. Update turns the picture into a sprite on the first frame it is non-null,
 * so the picture may arrive after SetUI.
 */
using NorriLix;
using UnityEngine;
using UnityEngine.UI;

public class Capsoon : MonoBehaviour
{
    public Image profilePic;
    public Text name;
    public Text score;
    bool isloadPicture;

    UserInfo userInfo;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (isloadPicture && userInfo.picture != null)
        {
            profilePic.sprite = ImageExtensions.ConvertToSpr(userInfo.picture);
            isloadPicture = false;
        }
    }

    public void SetUI(UserInfo _userInfo)
    {
        userInfo = _userInfo;
        name.text = _userInfo.firstName + "  " + _userInfo.lastName;
        score.text = _userInfo.score.ToString();

        isloadPicture = true;
    }

    internal void Hide()
    {
        gameObject.SetActive(false);
    }
}
