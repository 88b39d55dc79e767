/*
 * Keeps a screen-space marker over one car, showing its driver's picture and the item the car
 * holds. SetUpBalloon gives the target transform, driver data and tint colour. Once the race timer
 * has started, Update projects the target through the main camera every frame. SetItemImage fades
 * the item slot in and picks a sprite for the item type, and ItemNull fades the slot out again.
 * Start parks the balloon off-screen until tracking moves it.
 */
using NorriLix;
using UnityEngine;
using UnityEngine.UI;

public class BalloonScript : MonoBehaviour
{
    public Image bg;
    public Image arrow;
    public Image bgItem;
    [Tooltip("sprite size 100*100 pixel only")] public Image profileImg;
    public Image itemImg;

    [Header("Spriter Item")]
    public Sprite defaultPic,
        gluePic,
        icePic,
        elecPic,
        rockPic,
        barrierPic;

    Transform tagetCar;

    int screenX;
    int screenY;
    Vector3 balloonPosScreen;

    void Start()
    {
        // Moves the balloon far above the visible area, so it does not show at its prefab position
        // before Update starts following a car.
        transform.position = Vector3.up * 10000;

        screenX = Screen.width * 5 / 100;
        screenY = Screen.height * 5 / 100;

        // The item slot starts hidden. The third argument makes the fade ignore Time.timeScale, so
        // it still completes while the game is paused.
        itemImg.CrossFadeAlpha(0, 0.2f, true);
        bgItem.CrossFadeAlpha(0, 0.2f, true);

    }

    void Update()
    {
        if (Singleton<HostGamePlayController>.Instance.timeStarted && tagetCar != null)
        {
            // WorldToScreenPoint gives pixel x/y plus depth in z, and that result becomes the
            // balloon's position directly.
            balloonPosScreen = Singleton<CameraController>.Instance.mainCamera.WorldToScreenPoint(tagetCar.position);
            transform.position = balloonPosScreen;
        }
    }

    public void SetUpBalloon(Transform _taget, ClientData _driverData, Color _color)
    {
        tagetCar = _taget;
        ChangColor(_color);

        if (_driverData != null)
        {
            // When driver data is null, the profile image keeps whatever sprite the prefab already
            // had.
            profileImg.sprite = ImageExtensions.ConvertToSpr(_driverData.picture);
        }
    }

    void ChangColor(Color _color)
    {
        bg.color = _color;
        arrow.color = _color;
        bgItem.color = _color;
    }

    public void ItemNull()
    {
        itemImg.CrossFadeAlpha(0, 0.2f, true);
        bgItem.CrossFadeAlpha(0, 0.2f, true);
    }

    public void SetItemImage(TypeItem _typeItem)
    {
        // The slot fades in before the sprite is chosen. Default and unlisted types keep the
        // previous sprite, and defaultPic is never assigned here.
        bgItem.CrossFadeAlpha(1, 0.2f, true);
        itemImg.CrossFadeAlpha(1, 0.2f, true);
        switch (_typeItem)
        {
            case TypeItem.Default:
                break;
            case TypeItem.Glue:
                itemImg.sprite = gluePic;
                break;
            case TypeItem.Iec:
                itemImg.sprite = icePic;
                break;
            case TypeItem.Electric:
                itemImg.sprite = elecPic;
                break;
            case TypeItem.Obstruct:
                itemImg.sprite = rockPic;
                break;
            case TypeItem.Barrier:
                itemImg.sprite = barrierPic;
                break;
            default:
                break;
        }
    }
}
