// Stand-in for UnityEngine.UI (Unity is not on this machine): widgets keep the state the code writes; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Image : MaskableGraphic
    {
        float fill = 1f;
        public Sprite sprite { get; set; }
        /// <summary>Clamped to 0..1 as in Unity.</summary>
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        Graphic target;
        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }
        /// <summary>The target graphic; by default the Image on the same object.</summary>
        public Graphic targetGraphic { get => target != null ? target : GetComponent<Graphic>(); set => target = value; }
        public Image image { get => targetGraphic as Image; set => target = value; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        /// <summary>Setting a new value raises onValueChanged, as in Unity.</summary>
        public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float v;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        /// <summary>Clamped to minValue..maxValue; a change raises onValueChanged.</summary>
        public float value
        {
            get => v;
            set { float c = Mathf.Clamp(value, minValue, maxValue); if (c == v) return; v = c; onValueChanged.Invoke(c); }
        }
    }

    public class Scrollbar : Selectable
    {
        float v, s = 0.2f;
        /// <summary>
        /// Unity's Scrollbar also raises onValueChanged when the value changes, but this one has no
        /// event.
        /// </summary>
        public float value { get => v; set => v = Mathf.Clamp01(value); }
        public float size { get => s; set => s = Mathf.Clamp01(value); }
    }

    public class InputField : Selectable
    {
        /// <summary>
        /// Setting text raises no event here, whereas Unity's InputField has onValueChanged, which
        /// is raised when the text changes.
        /// </summary>
        public string text { get; set; } = "";
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }
        public List<OptionData> options { get; set; } = new List<OptionData>();
        /// <summary>
        /// A plain value here, whereas Unity clamps it to the option indexes, refreshes the caption
        /// and raises onValueChanged.
        /// </summary>
        public int value { get; set; }
        public void AddOptions(List<string> texts) { foreach (string t in texts) options.Add(new OptionData(t)); }
        public void ClearOptions() { options.Clear(); value = 0; }
    }

    public class ScrollRect : UIBehaviour
    {
        float h, vert = 1f;
        public float horizontalNormalizedPosition { get => h; set => h = Mathf.Clamp01(value); }
        public float verticalNormalizedPosition { get => vert; set => vert = Mathf.Clamp01(value); }
    }

    public class GraphicRaycaster : UIBehaviour { }

    public abstract class LayoutGroup : UIBehaviour { }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public static class LayoutUtility
    {
        /// <summary>A rough measure: a Text on the object gives its line count times its line height, else the rect's height.</summary>
        public static float GetPreferredHeight(RectTransform rect)
        {
            Text text = rect.GetComponent<Text>();
            if (text == null) return rect.rect.height;
            int lines = string.IsNullOrEmpty(text.text) ? 1 : text.text.Split('\n').Length;
            return lines * text.fontSize * 1.2f;
        }
    }
}
