/*
 * Shows and hides the car selection panel, shows a car's stats as slider values and a zero-padded
 * position counter, and starts a match. Play saves the car choice and joins the queue. The queue
 * callback then either moves to the Waiting scene or shows a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using NorriLix;

public class SelectCarUIController : Singleton<SelectCarUIController>
{
    public RectTransform panelRectTrf;

    public Slider speedSld, accSld, handSld, breakSld;

    public Text amountCarText;

    void Start()
    {
    }

    void Update()
    {

    }

    public void Open()
    {
        panelRectTrf.anchoredPosition = Vector2.zero;
        Singleton<TopManager>.Instance.Close();
    }

    public void Close()
    {
        panelRectTrf.anchoredPosition = Vector2.up * 10000f;
    }

    #region button clicked
    public void GoToScanQR()
    {
        Close();
        Singleton<QRCodeDecodeController>.Instance.Open();
    }

    /// <summary>
    /// SubmitCarId and AddQueue run as independent coroutines and only the queue result is awaited,
    /// so the scene can change before the car id save finishes.
    /// </summary>
    public void Play()
    {
        Singleton<LoadingScript>.Instance.Show();
        Singleton<ClientController>.Instance.SetCarId(Singleton<SelectAndRotateCarScript>.Instance.currentCarId);

        Singleton<ClientParseController>.Instance.SubmitCarId(Singleton<SelectAndRotateCarScript>.Instance.currentCarId);
        Singleton<ClientParseController>.Instance.AddQueue(AddQueueCallback);
    }

    private void AddQueueCallback(bool succeed)
    {
        Debug.Log("AddQueueCallback: " + succeed);
        Singleton<LoadingScript>.Instance.Hide();
        if(succeed)
        {
            Singleton<ClientController>.Instance.Connect();
            Application.LoadLevel("Waiting");
        }
        else
        {
            Singleton<PopupController>.Instance.Open("ตอนนี้ยังไม่เปิดบริการ  กรุณาลองใหม่อีกครั้งภายหลัง", Singleton<LobbyController>.Instance.MoveCameraFromQRToSelectCar);
        }  
    }
    #endregion

    /// <summary>
    /// Divides each stat by a fixed maximum, so MaxSpeed 80 gives 0.8 and MaxBrakeTorque 35000
    /// gives 0.5.
    /// </summary>
    public void SetConfig(CarData _data)
    {
        speedSld.value = _data.MaxSpeed * 1f / 100f;

        accSld.value = _data.MaxEngineTorque * 1f / 40000;

        handSld.value = _data.MaxSteerAngleAtHiSpd * 1f / 30f;

        breakSld.value = _data.MaxBrakeTorque * 1f / 70000f;
    }

    /// <summary>
    /// Indexes up to 9 get a leading zero: car 3 of 12 shows 03/12, while car 12 of 12 shows 12/12.
    /// </summary>
    public void PickCar(int indexCar, int maxCar)
    {
        string _cntS;
        if (indexCar <= 9)
        {
            _cntS = "0" + indexCar.ToString() + "/" + maxCar.ToString();
        }
        else _cntS = indexCar.ToString() + "/" + maxCar;

        amountCarText.text = _cntS;
    }
}
