/*
 * Drives one on-screen notice panel. Each Show method moves the panel to the centre, swaps in a
 * sprite at its native size and fades it in; some also shrink the background to bgScale or fire an
 * animator trigger. Hide parks the panel far off-screen, fades the image and text out and restores
 * the background's scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class Notes : Singleton<Notes> {
	public Image noteImage;
	public Image Bg;
	public Text text;
	[Header("Sprite")]
	public Sprite firstSelectRace;
	public Sprite countdownTenMin;
	public Sprite timeout;
	public Sprite connecting;
	public Sprite connected;
	public Sprite waitingForPlayer;
	public Sprite ready;

	/// <summary>
	/// Background size for banner-style notices: full width, 15% height.
	/// </summary>
	private Vector3 bgScale = new Vector3(1,0.15f,1);
	private LayoutElement textLayout;
	private RectTransform rectTrf;
	private Animator anim;

	void Awake(){
		rectTrf = GetComponent<RectTransform>();
		anim = GetComponent<Animator>();
		textLayout = text.GetComponent<LayoutElement>();
	}

	void Start () {
		Hide();
	}
	
	void Update () {
	
	}

	public void Hide(){
		// Moved out of view rather than deactivated, so the object stays active.
		rectTrf.localPosition = Vector3.up*10000;
		noteImage.CrossFadeAlpha(0, 0.1f, true);
		Bg.rectTransform.localScale = Vector3.one;
		text.CrossFadeAlpha(0, 0.1f, true);
	}

	public void ShowSelectRace(){
		rectTrf.localPosition = Vector3.zero;
		noteImage.sprite = firstSelectRace;
		noteImage.SetNativeSize();
		noteImage.CrossFadeAlpha(1, 0.5f, true);
	}

	public void ShowCountdownTenMin(){
		anim.SetTrigger("moveIn");
		Bg.rectTransform.localScale = bgScale;
		rectTrf.localPosition = Vector3.zero;
		noteImage.sprite = countdownTenMin;
		noteImage.SetNativeSize();
		noteImage.CrossFadeAlpha(1, 0.2f, true);
	}

	public void ShowTimeOut(){
		anim.SetTrigger("zoomIn");
		rectTrf.localPosition = Vector3.zero;
		noteImage.sprite = timeout;
		noteImage.SetNativeSize();
		noteImage.CrossFadeAlpha(1, 0.1f, true);
	}

	public void ShowConnecting(){
		rectTrf.localPosition = Vector3.zero;
		Bg.rectTransform.localScale = bgScale;
		noteImage.sprite = connecting;
		noteImage.SetNativeSize();
		noteImage.CrossFadeAlpha(1, 0.2f, true);
	}

	public void ShowConnected(){
		rectTrf.localPosition = Vector3.zero;
		Bg.rectTransform.localScale = bgScale;
		noteImage.sprite = connected;
		noteImage.SetNativeSize();
		noteImage.CrossFadeAlpha(1, 0.2f, true);
		// Hide runs after 3 seconds and ShowWaitingForPlayer after 4, so the waiting notice
		// follows about a second after the fade-out.
		Invoke("Hide", 3);
		Invoke("ShowWaitingForPlayer", 4);
	}

	public void ShowWaitingForPlayer(){
		rectTrf.localPosition = Vector3.zero;
		Bg.rectTransform.localScale = bgScale;
		noteImage.sprite = waitingForPlayer;
		noteImage.SetNativeSize();
		noteImage.CrossFadeAlpha(1, 0.2f, true);
	}

	public void ShowReady(int countDownTime){
		rectTrf.localPosition = Vector3.zero;
		Bg.rectTransform.localScale = bgScale;
		noteImage.sprite = ready;
		noteImage.SetNativeSize();
		noteImage.CrossFadeAlpha(1, 0.2f, true);
		// Shows text such as "...5" and sizes its width to fit. With centred pivots, the text's
		// left edge sits at the image's right edge. For example, an image 200 wide and text 40
		// wide give posX = 100 + 20 = 120.
		text.text = "..." + countDownTime;
		float textWidth = text.preferredWidth;
		text.rectTransform.sizeDelta = new Vector2(textWidth, text.rectTransform.sizeDelta.y);
		float posX = noteImage.rectTransform.sizeDelta.x/2 + text.rectTransform.sizeDelta.x/2;
		text.rectTransform.localPosition = new Vector3(posX, 0, 0);
		text.CrossFadeAlpha(1, 0.2f, true);
	}
}
