/*
 * Runs the leaderboard panel with two tabs, world and friends. Start records each scroll view's
 * position, requests both top lists from Social and shows the friends tab. Each callback builds
 * one row per returned user. Switching tabs moves the inactive scroll view far away and puts the
 * active one back at its recorded position. The class also refreshes friend badges on demand and
 * handles logout.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using NorriLix;
using Social = NorriLix.Social;

public class TopManager : Singleton<TopManager>
{
    public RectTransform panelRectTrf;

    public GameObject userInfoPF;

    public ScrollRect topWorldScrollRect;
    public RectTransform topWorldContentGroup;
    public Button topWorldBT;
    Vector3 topworldPos;
    [Header("TopWorld")]
    public int topWorldLimit = 20;
    List<SocialUserInfoScript> topWorldInfoList = new List<SocialUserInfoScript>();

    public ScrollRect topFriendScrollRect;
    public RectTransform topFriendContentGroup;
    public Button topFriendBT;
    Vector3 topfriendPos;
    [Header("TopFriend")]
    public int topFriendLimit = 20;
    List<SocialUserInfoScript> topFriendInfoList = new List<SocialUserInfoScript>();

    void Start()
    {
        topworldPos = topWorldScrollRect.transform.localPosition;
        topfriendPos = topFriendScrollRect.transform.localPosition;

        Social.GetTopWorld(topWorldLimit, GetTopWorldCallback);
        Social.GetTopFriend(topFriendLimit, GetTopFriendCallback);
        OpenTopFriend();
    }

    void Update()
    {

    }

    public void Open()
    {
        panelRectTrf.anchoredPosition = Vector2.zero;

        Singleton<SelectCarUIController>.Instance.Close();
    }

    public void Close()
    {
        panelRectTrf.anchoredPosition = Vector2.up * 10000f;
    }

    /// <summary>
    /// Rows are built only when the list has entries, so an empty result leaves the tab empty.
    /// </summary>
    private void GetTopFriendCallback()
    {
        if(Social.TopFriends.Count > 0)
        {
            SetupUser(Social.TopFriends, topFriendScrollRect, topFriendContentGroup, topFriendInfoList, false);
        }
    }

    private void GetTopWorldCallback()
    {
        if (Social.TopWorlds.Count > 0)
        {
            SetupUser(Social.TopWorlds, topWorldScrollRect, topWorldContentGroup, topWorldInfoList, true);
        }
    }

    /// <summary>
    /// Appends rows without clearing earlier ones. Scale is reset to one after reparenting so the
    /// parent change does not resize the row. The player's own row gets the highlighted layout
    /// through SetInfoMe.
    /// </summary>
    private void SetupUser(List<UserInfo> _userList, ScrollRect _scrollRect, RectTransform _contendG, List<SocialUserInfoScript> _scriptList, bool _isWorld)
    {
        foreach (UserInfo uinfo in _userList)
        {
            GameObject _tmpG = Instantiate(userInfoPF);
            _tmpG.transform.SetParent(_contendG.transform);
            _tmpG.transform.localScale = Vector3.one;

            SocialUserInfoScript _tmpSocialUser = _tmpG.GetComponent<SocialUserInfoScript>();
            if (uinfo.id == Social.UserID)
            {
                _tmpSocialUser.SetInfoMe(uinfo);
            }
            else
            {
                _tmpSocialUser.SetInfo(uinfo, _isWorld);
            }

            _scriptList.Add(_tmpSocialUser);
        }
    }

    public void OpenTopWorld()
    {
        topWorldBT.interactable = false;
        topFriendBT.interactable = true;

        topFriendScrollRect.transform.localPosition = Vector2.up * 10000f;
        topWorldScrollRect.transform.localPosition = topworldPos;
    }

    public void OpenTopFriend()
    {
        topWorldBT.interactable = true;
        topFriendBT.interactable = false;

        topFriendScrollRect.transform.localPosition = topfriendPos;
        topWorldScrollRect.transform.localPosition = Vector2.up * 10000f;
    }

    /// <summary>
    /// Reloads unread counts for friend rows only, since world rows have no chat button.
    /// </summary>
    public void UpdateNotiFirst()
    {
        foreach(SocialUserInfoScript soc in topFriendInfoList)
        {
            soc.SetNoti();
        }
    }

    /// <summary>
    /// Clears all saved preferences, including the saved login, logs out of Social and loads the
    /// Title scene after one second. Invoke finds BackToTitle by name, so renaming that method
    /// breaks the delayed load.
    /// </summary>
    public void Logout()
    {
        Singleton<LoadingScript>.Instance.Show();

        PlayerPrefs.DeleteAll();
        PlayerPrefs.DeleteKey(TitleController.saveLogin);

        Social.Logout();

        Invoke("BackToTitle", 1);
    }

    void BackToTitle()
    {
        Application.LoadLevel("Title");
    }
}
