/*
 * Shows the unread-message badge. Counts above 99 display as "99+", so 150 shows "99+" and 7 shows
 * "7". Zero or less hides the badge by moving it far off-screen.
 */
using NorriLix;
using UnityEngine;
using UnityEngine.UI;

public class MailNotiController : Singleton<MailNotiController>
{
    public RectTransform groupRectTrf;
    public Text notiText;

    public void UpdateShowNoti()
    {
        int count = ClientParseChatHistoryController.Instance.NotiCount;
        if (count > 0)
        {
            if (count > 99)
            {
                notiText.text = "99+";
            }
            else
            {
                notiText.text = count + string.Empty;
            }

            groupRectTrf.anchoredPosition = Vector2.zero;
        }
        else
        {
            groupRectTrf.anchoredPosition = Vector2.up * 10000;
        }

    }
}
