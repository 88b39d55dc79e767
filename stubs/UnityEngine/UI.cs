// Stand-in for Unity's uGUI (UnityEngine.UI components) and UnityEngine.Events.UnityEvent: plain state, alpha fades run in Graphic.Update.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// The listener list is copied before the loop. A listener added or removed during Invoke
    /// therefore only counts from the next Invoke.
    /// </summary>
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        // What CrossFadeAlpha has faded to so far (Unity keeps it in the CanvasRenderer); shown alpha = color.a * canvasAlpha.
        public float canvasAlpha { get; private set; } = 1;
        float fadeFrom, fadeTo = 1, fadeTime, fadeDuration;
        bool fadeUnscaled;

        public RectTransform rectTransform => transform as RectTransform;

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fadeFrom = canvasAlpha;
            fadeTo = alpha;
            fadeTime = 0;
            fadeDuration = duration;
            fadeUnscaled = ignoreTimeScale;
            if (duration <= 0) canvasAlpha = alpha;
        }

        void Update()
        {
            if (canvasAlpha == fadeTo || fadeDuration <= 0) return;
            fadeTime += fadeUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            canvasAlpha = fadeTime >= fadeDuration ? fadeTo : Mathf.Lerp(fadeFrom, fadeTo, fadeTime / fadeDuration);
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        // A plain estimate: 10 units per character.
        public float preferredWidth => (text ?? "").Length * 10f;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class ScrollRect : MonoBehaviour
    {
        /// <summary>
        /// This is a plain field here. Setting it moves no content, unlike Unity's property, which
        /// scrolls the content.
        /// </summary>
        public float verticalNormalizedPosition = 1;
    }

    public class Slider : MonoBehaviour
    {
        float v;
        /// <summary>
        /// This always clamps to 0..1. Unity clamps to the slider's minValue and maxValue, which
        /// only default to 0 and 1.
        /// </summary>
        public float value { get => v; set => v = Mathf.Clamp01(value); }
    }

    public class LayoutElement : MonoBehaviour { }

    // A scene part of list contents: stacks its children top-down, `spacing` apart.
    public class VerticalLayoutGroup : MonoBehaviour
    {
        public float spacing = 60;
        void LateUpdate() { int i = 0; foreach (Transform child in transform) child.localPosition = new Vector3(0, -spacing * i++, 0); }
    }
}
