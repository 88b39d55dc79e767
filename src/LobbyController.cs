/*
 * Drives the lobby scene. On start it fades in from black, then loads the player's car id and the
 * chat users one after another, then places the selected car and opens the garage door. After that
 * it switches camera animations and panels as the player moves between car select, leaderboard and
 * QR scan.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using NorriLix;

public class LobbyController : Singleton<LobbyController>
{
    public Animator doorAnim;
    public Animator cameraAnim;

    public Image blackImg;

    /// <summary>
    /// Makes sure TopManager.UpdateNotiFirst runs only on the first move to the leaderboard during
    /// this controller's lifetime.
    /// </summary>
    bool isFirstUpdateNoti;

    void Start()
    {
        Singleton<SelectCarUIController>.Instance.Close();
        Singleton<TopManager>.Instance.Close();

        StartCoroutine(AnimationStart());
    }

    /// <summary>
    /// Alpha starts at 1 and drops by twice the frame time, so the fade takes about half a second.
    /// The image is then forced clear and moved far off-screen so it no longer covers the UI. The
    /// loading overlay stays up until ShowDoorAnimation, which ends the GetCarId then
    /// GetAllChannelUser callback chain.
    /// </summary>
    private IEnumerator AnimationStart()
    {
        float _cntTime = 1f;
        while(_cntTime > 0)
        {
            _cntTime -= Time.deltaTime * 2f;
            blackImg.color = new Color(0, 0, 0, _cntTime);

            yield return null;
        }
        blackImg.color = Color.clear;
        blackImg.rectTransform.anchoredPosition = Vector2.up * 10000f;
        Singleton<LoadingScript>.Instance.Show();

        Singleton<ClientParseController>.Instance.GetCarId(GetCarIdCallback);
    }

    private void GetCarIdCallback()
    {
        Singleton<ClientChatParseController>.Instance.GetAllChannelUser(ShowDoorAnimation);
    }

    /// <summary>
    /// Runs only after both lookups have returned, so CarId already holds the loaded or fallback id
    /// when the car is placed.
    /// </summary>
    private void ShowDoorAnimation()
    {
        Singleton<MailNotiController>.Instance.UpdateShowNoti();

        Singleton<LoadingScript>.Instance.Hide();

        Singleton<SelectAndRotateCarScript>.Instance.SetCar(Singleton<ClientParseController>.Instance.CarId);

        Singleton<ClientSoundManager>.Instance.OpenDoor();
        doorAnim.SetTrigger("open");
    }

    public void MoveCameraFromStartToSelectCar()
    {
        cameraAnim.SetTrigger("fromStartToSelectCar");
    }

    public void ShowSelectCar()
    {
        Singleton<SelectCarUIController>.Instance.Open();
        Singleton<TopManager>.Instance.Close();
    }

    public void ShowLeaderboard()
    {
        Singleton<SelectCarUIController>.Instance.Close();
        Singleton<TopManager>.Instance.Open();
    }

    public void ShowQR()
    {
        Singleton<SelectCarUIController>.Instance.GoToScanQR();
    }

    public void MoveCameraFromSelectCarToLeaderboard()
    {
        if(!isFirstUpdateNoti)
        {
            Singleton<TopManager>.Instance.UpdateNotiFirst();
            isFirstUpdateNoti = true;
        }

        Singleton<SelectCarUIController>.Instance.Close();
        Singleton<TopManager>.Instance.Close();
        cameraAnim.SetTrigger("fromSelectCarToLeaderboard");
    }

    public void MoveCameraFromLeaderboardToSelectCar()
    {
        Singleton<SelectCarUIController>.Instance.Close();
        Singleton<TopManager>.Instance.Close();
        cameraAnim.SetTrigger("fromLeaderboardToSelectCar");
    }

    public void MoveCameraFromSclectCarToQR()
    {
        Singleton<SelectCarUIController>.Instance.Close();
        cameraAnim.SetTrigger("fromSclectCarToQR");
    }

    public void MoveCameraFromQRToSelectCar()
    {
        Singleton<QRCodeDecodeController>.Instance.Close();
        cameraAnim.SetTrigger("fromQRToSclectCar");
    }
}
