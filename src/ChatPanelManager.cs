/*
 * Shows one chat conversation using pooled message rows. Open moves the panel on-screen, recycles
 * old rows, shows loading and requests the channel. The callback lists the stored history, then
 * scrolls to the bottom shortly afterwards, which also hides loading. SendText saves a message to
 * the current channel's history and displays it. Rows move between chatMsgList, the idle pool, and
 * activeChatMsgList, the rows on display.
 */
using System;
using NorriLix;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChatPanelManager : Singleton<ChatPanelManager>
{
    public ChatMessageScript chatMsgPF;
    [Space(20)]
    public RectTransform panelRectTrf;
    public ScrollRect scrollRect;
    public RectTransform contentRectTrf;
    public RectTransform inActiveParent;
    [Header("Input")]
    public InputField inputMsg;
    public Button SendBT;

    UserInfo currentUserInfo;
    string currentChanel;

    List<ChatMessageScript> chatMsgList = new List<ChatMessageScript>();
    List<ChatMessageScript> activeChatMsgList = new List<ChatMessageScript>();

    // Use this for initialization
    void Start()
    {
        Close();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Close()
    {
        // The panel is hidden by moving it far off-screen; it is not deactivated.
        panelRectTrf.anchoredPosition = Vector2.up * 10000;
    }

    public void Open(UserInfo _uInfo)
    {
        currentUserInfo = _uInfo;
        ClearMsg();
        panelRectTrf.anchoredPosition = Vector2.zero;
        LoadingScript.Instance.Show();

        ClientChatParseController.Instance.GetChannelUser(GetChannelCallback, _uInfo);
    }

    private void GetChannelCallback(string _channel)
    {
        currentChanel = _channel;

        // If no history exists, no rows are shown, but the scroll and loading-hide step is still
        // scheduled.
        List<ChatHistoryData> ls = ClientParseChatHistoryController.Instance.GetChatHistoryDataByChannel(_channel);
        if (ls != null)
        {
            foreach (var item in ls)
            {
                ShowText(item);
            }
        }

        // The scroll runs 0.05 s later through Invoke. SetScrollRect also hides the loading
        // indicator that Open showed.
        Invoke("SetScrollRect", 0.05f);
    }

    void SetScrollRect()
    {
        // A vertical normalized position of 0 is the bottom, where the newest rows are.
        scrollRect.verticalNormalizedPosition = 0;
        LoadingScript.Instance.Hide();
    }

    void ClearMsg()
    {
        if (activeChatMsgList.Count > 0)
        {
            // Rows go back to the idle pool oldest-first, under inActiveParent. GetChatCo later
            // reuses them from the front.
            while (activeChatMsgList.Count > 0)
            {
                activeChatMsgList[0].transform.SetParent(inActiveParent.transform);
                chatMsgList.Add(activeChatMsgList[0]);
                activeChatMsgList.RemoveAt(0);
            }
        }
    }

    void ShowText(ChatHistoryData _chatData)
    {
        ChatMessageScript chat = GetChatCo();
        chat.ShowText(_chatData);
    }

    /// <summary>
    /// Takes a row from chatMsgList if there is one, otherwise instantiates one, puts it under the
    /// content and records it as active.
    /// </summary>
    ChatMessageScript GetChatCo()
    {
        ChatMessageScript chat;
        if (chatMsgList.Count > 0)
        {
            chat = chatMsgList[0];
            chatMsgList.RemoveAt(0);
        }
        else
        {
            chat = Instantiate(chatMsgPF) as ChatMessageScript;
        }
        // Passing false keeps the row's layout values instead of its world position.
        chat.transform.SetParent(contentRectTrf.transform, false);

        activeChatMsgList.Add(chat);

        return chat;
    }

    public void SendText()
    {
        string _message = inputMsg.text;
        // Empty input is ignored. Whitespace-only text is still sent.
        if (string.IsNullOrEmpty(_message))
        {
            return;
        }

        SendMessageToChat(_message);
        inputMsg.text = string.Empty;
    }

    private void SendMessageToChat(string _message)
    {
        string guid_ = Guid.NewGuid().ToString();

        Dictionary<string, object> hisDic = new Dictionary<string, object>();
        hisDic.Add("sender", NorriLix.Social.UserID);
        hisDic.Add("msg", _message);
        // The time is stored as UTC ticks in string form, and a fresh GUID identifies the message.
        hisDic.Add("time", DateTime.Now.ToUniversalTime().Ticks + string.Empty);
        hisDic.Add("firstname", NorriLix.Social.FirstName);
        hisDic.Add("guid", guid_);

        // The record returned by SaveHistory is shown at once. currentChanel must already be set
        // by GetChannelCallback.
        ChatHistoryData chat = ClientParseChatHistoryController.Instance.SaveHistory(currentChanel, hisDic);
        ShowText(chat);
        Invoke("SetScrollRect", 0.05f);
    }
}
