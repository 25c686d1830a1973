using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Shows the phone camera on a RawImage, from the back camera or the front one.
/// </summary>
public class WebCamera : MonoBehaviour
{
    public RawImage rawImage;
    public bool isOneCam;
    public bool ifFrontCam;

    WebCamTexture camTexture;

    void OnEnable()
    {
        isOneCam = WebCamTexture.devices.Length < 2;
        SwitchCamera(ifFrontCam);
    }

    void OnDisable()
    {
        camTexture.Stop();
    }

    public void SwitchCamera(bool front)
    {
        camTexture?.Stop();
        ifFrontCam = front;
        // With no camera facing that way the name is null, which is the default camera.
        var device = WebCamTexture.devices.FirstOrDefault(d => d.isFrontFacing == front);
        camTexture = new WebCamTexture(device.name);
        rawImage.texture = camTexture;
        camTexture.Play();
    }

    // false freezes the picture, true plays it again.
    public void PlayCamera(bool play)
    {
        if (play)
        {
            camTexture.Play();
        }
        else
        {
            camTexture.Pause();
        }
    }
}
