/*
 * Fills one leaderboard row with a user's name, score and picture. For other players in the friend
 * list it also shows a chat button with an unread badge, and that button opens the chat panel for
 * the user.
 */
using UnityEngine;
using UnityEngine.UI;
using NorriLix;
using Social = NorriLix.Social;

public class SocialUserInfoScript : MonoBehaviour
{
    public Image profileImg;
    public Text nameText;
    public Text scoreText;
    public Texture2D highlightTex;
    public Button chatBT;

    [Space(20)]
    public RectTransform notiGroupRectTrf;
    public Text notiText;

    bool isWaitingPicture;

    UserInfo userInfo;

    Image bgImg;

    string channel = string.Empty;

    public void SetInfo(UserInfo _userInfo, bool _isWorld)
    {
        userInfo = _userInfo;
        nameText.text = userInfo.firstName;
        scoreText.text = userInfo.score + string.Empty;

        isWaitingPicture = true;

        if (_isWorld || _userInfo.id == Social.UserID)
        {
            chatBT.gameObject.SetActive(false);
        }
        else
        {
            chatBT.gameObject.SetActive(true);
            channel = Singleton<ClientChatParseController>.Instance.GetChannelByFriendId(userInfo.id);
            SetNoti();
        }
    }

    /// <summary>
    /// The picture loads elsewhere, so each frame checks for it and builds the sprite only once.
    /// The flag stays false until SetInfo runs, which keeps userInfo from being read before it is
    /// set.
    /// </summary>
    void Update()
    {
        if (isWaitingPicture && userInfo.picture != null)
        {
            profileImg.sprite = Sprite.Create(userInfo.picture, new Rect(0, 0, userInfo.picture.width, userInfo.picture.height), Vector2.zero, 100);
            isWaitingPicture = false;
        }
    }

    /// <summary>
    /// Passes world mode so the player's own row never shows a chat button, then swaps in the
    /// highlight background.
    /// </summary>
    public void SetInfoMe(UserInfo _uInfo)
    {
        SetInfo(_uInfo, true);

        bgImg = GetComponent<Image>();
        bgImg.sprite = highlightTex.ConvertToSpr();
    }

    /// <summary>
    /// Marks the channel as read before refreshing the badge and the mail notice, so both show the
    /// cleared count.
    /// </summary>
    public void Chat()
    {
        Singleton<ClientParseChatHistoryController>.Instance.SetRead(channel, userInfo.id);
        SetNoti();
        Singleton<MailNotiController>.Instance.UpdateShowNoti();

        Singleton<ChatPanelManager>.Instance.Open(userInfo);
    }

    /// <summary>
    /// Counts above 99 show as 99+, and a count of zero moves the badge far off-screen.
    /// </summary>
    public void SetNoti()
    {
        channel = Singleton<ClientChatParseController>.Instance.GetChannelByFriendId(userInfo.id);
        int _cnt = Singleton<ClientParseChatHistoryController>.Instance.GetNotiCountByChannel(channel);
        if (_cnt > 0)
        {
            notiGroupRectTrf.anchoredPosition = Vector2.zero;
            if (_cnt > 99)
            {
                notiText.text = "99+";
            }
            else
            {
                notiText.text = _cnt + string.Empty;
            }
        }
        else
        {
            notiGroupRectTrf.anchoredPosition = Vector2.up * 100000;
        }
    }
}
