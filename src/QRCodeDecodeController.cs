/*
 * Shows the QR scan panel and turns on the shared VuforiaScanner camera. When the scanner reports
 * text equal to the stored password, or the player presses Skip, the panel closes and play starts
 * through SelectCarUIController. The panel is hidden by moving it far off-screen rather than
 * deactivating it. The scanner callback is subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ZXing;
using ZXing.QrCode;

public class QRCodeDecodeController : Singleton<QRCodeDecodeController>
{
    public RectTransform rectTrf;

    public VuforiaScanner scanner;

    private WebCamTexture cameraTexture;

    public RawImage cameraRawImg;
    public Image bgCameraImg;

    private WebCamDecoder decoder;

    private string lastTextStr = null;

    #region private
    bool isOpen = false;
    bool iscameraTexture = false;

    string testSizeCamera = "";

    /// <summary>
    /// Scanned text must match this exactly, including case and spacing, for ScanResult to go on.
    /// </summary>
    readonly string password = "future-racing";
    #endregion

    void Start()
    {
        scanner = Singleton<VuforiaScanner>.Instance;
        scanner.resultCallback += ScanResult;
    }

    void Update()
    {
        if(isOpen && decoder != null)
        {
        }
    }

    void OnDestroy()
    {
        scanner.resultCallback -= ScanResult;
    }

    public void Open()
    {
        isOpen = true;
        rectTrf.anchoredPosition = Vector2.zero;

        scanner.OpenCamera();
    }

    /// <summary>
    /// Builds a WebCamTexture once, on the first device, which requires at least one camera to be
    /// present. It then fits the preview: heights above 648 are clamped and the width is scaled in
    /// proportion, so 1920x1080 becomes 1152x648. The raw image is drawn 50 units smaller on each
    /// axis than its background frame. Rotation and vertical flip follow the texture's reported
    /// orientation.
    /// </summary>
    private IEnumerator StartWebcam()
    {
        if (decoder == null)
        {
            cameraRawImg.gameObject.SetActive(false);
            decoder = GetComponent<WebCamDecoder>();
            if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
            {
                yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
            }

            WebCamDevice[] devices = WebCamTexture.devices;

            var deviceName = devices[0].name;

            cameraTexture = new WebCamTexture(deviceName, 1920, 1080);
            cameraRawImg.gameObject.SetActive(true);
        }

        cameraTexture.Play();
        yield return StartCoroutine(decoder.StartDecoding(cameraTexture));

        Debug.Log("cameraTexture w: " + cameraTexture.width + " cameraTexture h: " + cameraTexture.height);

        cameraRawImg.texture = cameraTexture;

        float x = cameraTexture.width;
        float y = cameraTexture.height;

        if (y > 648)
        {
            y = 648;
            x = (y / cameraTexture.height) * cameraTexture.width;
            
        }

        cameraRawImg.rectTransform.sizeDelta = new Vector2(x - 50, y - 50);
        bgCameraImg.rectTransform.sizeDelta = new Vector2(x, y);
        cameraRawImg.rectTransform.rotation = Quaternion.AngleAxis(cameraTexture.videoRotationAngle, Vector3.forward);

        if (cameraTexture.videoVerticallyMirrored)
            cameraRawImg.rectTransform.localScale = new Vector3(1, -1, 1);

        iscameraTexture = true;
        testSizeCamera = "X : " + bgCameraImg.rectTransform.sizeDelta.x + " / Y : " + bgCameraImg.rectTransform.sizeDelta.y;
    }

    void OnGUI()
    {
        if (iscameraTexture)
        {
            GUI.Label(new Rect(10,10,200,20), testSizeCamera);
        }
    }

    /// <summary>
    /// Stops decoding only if a WebCamDecoder was attached. Clearing iscameraTexture removes the
    /// size label drawn by OnGUI.
    /// </summary>
    public void Close()
    {
        isOpen = false;
        rectTrf.anchoredPosition = Vector2.up * 10000f;

        if (decoder)
        {
            decoder.StopDecoding();
        }
        iscameraTexture = false;

        scanner.CloseCamera();
    }

    /// <summary>
    /// A scan that does not match is only logged, so scanning goes on until a match, Skip or Back.
    /// </summary>
    private void ScanResult(string _text)
    {
        Debug.Log("ScanResult: " + _text);

        if(_text == password)
        {
            Close();
            Singleton<SelectCarUIController>.Instance.Play();
        }
    }

    #region button
    public void Skip()
    {
        Close();
        Singleton<SelectCarUIController>.Instance.Play();
    }

    public void Back()
    {
        Close();
        Singleton<SelectCarUIController>.Instance.Open();
    }
    #endregion
}
