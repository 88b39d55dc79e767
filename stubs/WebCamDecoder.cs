// Stand-in for the QR asset's WebCamDecoder component: no webcam here, so decoding ends at once.
using System.Collections;
using UnityEngine;

public class WebCamDecoder : MonoBehaviour
{
    public IEnumerator StartDecoding(WebCamTexture texture) { yield break; }

    public void StopDecoding() { }
}
