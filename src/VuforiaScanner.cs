/*
 * Reads QR codes from the Vuforia camera feed and hands each decoded text to resultCallback. The
 * object survives scene loads and initializes the camera in a delayed coroutine. It decodes only
 * after OpenCamera has been called and initialization has finished. OpenCamera and CloseCamera
 * switch both the render camera and the open flag.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[AddComponentMenu("System/VuforiaScanner")]
public class VuforiaScanner : Singleton<VuforiaScanner>
{    
    public delegate void ResultCallbackHandler(string text);
    #region PUBLIC_MEMBERS

    public Camera vuforiaCam;

    #endregion // PUBLIC_MEMBERS


    #region PRIVATE_MEMBERS
    private bool cameraInitialized;

    bool isOpen;

    ZXing.BarcodeReader barCodeReader;
    ZXing.QrCode.QRCodeReader qrCodeReadet;
    #endregion // PRIVATE_MEMBERS

    public ResultCallbackHandler resultCallback;

    public Texture2D imageTexture;

    #region MONOBEHAVIOUR_METHODS

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        qrCodeReadet = new ZXing.QrCode.QRCodeReader();
        barCodeReader = new ZXing.BarcodeReader();

        StartCoroutine(InitializeCamera());

        vuforiaCam.enabled = false;
    }

    public void OpenCamera()
    {
        vuforiaCam.enabled = true;

        isOpen = true;
    }

    public void CloseCamera()
    {
        vuforiaCam.enabled = false;

        isOpen = false;
    }

    private IEnumerator InitializeCamera()
    {
        // Waiting a little seem to avoid the Vuforia's crashing.
        yield return new WaitForSeconds(1.25f);

        var isFrameFormatSet = Vuforia.CameraDevice.Instance.SetFrameFormat(Vuforia.Image.PIXEL_FORMAT.GRAYSCALE, true);
        Debug.Log(string.Format("FormatSet : {0}", isFrameFormatSet));

        var  isAutoFocus = Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
        if (!isAutoFocus)
        {
            // If continuous autofocus mode is not supported, switch to normal mode
            Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_NORMAL);
        }
        Debug.Log(string.Format("AutoFocus : {0}", isAutoFocus));
        
        // Applies the open state again, because Start disabled the camera and OpenCamera may have
        // been called during the wait.
        vuforiaCam.enabled = isOpen;
        cameraInitialized = true;
    }

    /// <summary>
    /// Decodes one grayscale frame per update. A frame with no readable code decodes to null and
    /// nothing is reported. A readable code calls the callback on every frame it decodes, until the
    /// scanner is closed. Exceptions from capture or decoding are logged, and the next frame tries
    /// again.
    /// </summary>
    void Update()
    {
        if (isOpen && cameraInitialized)
        {
            try
            {
                var cameraFeed = Vuforia.CameraDevice.Instance.GetCameraImage(Vuforia.Image.PIXEL_FORMAT.GRAYSCALE);
                if (cameraFeed == null)
                {
                    return;
                }

                ZXing.BinaryBitmap binaryMap = new ZXing.BinaryBitmap(new ZXing.Common.HybridBinarizer(new ZXing.RGBLuminanceSource(cameraFeed.Pixels, cameraFeed.BufferWidth, cameraFeed.BufferHeight, true)));
                var result = qrCodeReadet.decode(binaryMap);

                if (result != null)
                {
                    if (resultCallback != null)
                        resultCallback(result.Text);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
    }

    /// <summary>
    /// Groups bytes four at a time into RGBA colours, so 8 bytes give 2 Color32 values. The length
    /// must be a multiple of 4, or the last group reads past the end of the array.
    /// </summary>
    public Color32[] GetColorArray(byte[] byteArray)
    {
        Color32[] returnColor32 = new Color32[byteArray.Length / 4];
        for (int i = 0; i < byteArray.Length; i += 4)
        {
            Color32 tempColor = new Color32(byteArray[i], byteArray[i + 1], byteArray[i + 2], byteArray[i + 3]);
            returnColor32[i / 4] = tempColor;
        }
        return returnColor32;
    }
    #endregion // MONOBEHAVIOUR_METHODS
}
