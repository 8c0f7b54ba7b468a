// Stand-in for the Unity engine's UnityEngine.UI widgets: state-holding, with their events.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;

        public void SetAllDirty()
        {
        }

        /// <summary>
        /// Does nothing here, where Unity resizes the RectTransform to the sprite's own size.
        /// </summary>
        public void SetNativeSize()
        {
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get => sprite; set => sprite = value; }
        public float fillAmount { get; set; } = 1f;
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }

        /// <summary>The target graphic as an Image; a prefab points it at the Image beside the widget.</summary>
        public Image image
        {
            // Falls back to an Image on the same object, unlike Unity, whose image property is
            // only the target graphic cast to Image.
            get { return targetGraphic as Image ?? GetComponent<Image>(); }
            set { targetGraphic = value; }
        }

        /// <summary>
        /// Ignores any CanvasGroup above the widget, which in Unity can make it not interactable.
        /// </summary>
        public bool IsInteractable() => interactable && isActiveAndEnabled;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle other in m_Toggles.ToArray())
                if (other != toggle && other.isOn)
                {
                    if (sendCallback) other.isOn = false;
                    else other.SetIsOnWithoutNotify(false);
                }
        }

        public bool AnyTogglesOn() => m_Toggles.Exists(t => t.isOn);

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            foreach (Toggle t in m_Toggles.ToArray())
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
        }

        public IEnumerable<Toggle> ActiveToggles() => m_Toggles.FindAll(t => t.isOn);
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;
        private ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public Graphic graphic { get; set; }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group?.UnregisterToggle(this);
                m_Group = value;
                m_Group?.RegisterToggle(this);
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        // As in Unity, an enabled toggle (a clone too) registers with its group.
        private void OnEnable() => m_Group?.RegisterToggle(this);

        /// <summary>
        /// Never shows or hides graphic, as Unity does on a change. With no OnDisable, a disabled
        /// toggle stays in its group, where Unity unregisters it.
        /// </summary>
        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled && (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, notify);
            }
            if (notify && m_IsOn == value) onValueChanged.Invoke(m_IsOn);
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public float normalizedValue => maxValue == minValue ? 0 : (value - minValue) / (maxValue - minValue);

        public float value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers) v = Mathf.Round(v);
            if (v == m_Value) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        public float value { get; set; }
        public float size { get; set; }
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        /// <summary>
        /// Kept apart from the two axis positions, unlike Unity, where normalizedPosition is built
        /// from the horizontal and vertical normalized positions and setting one changes the
        /// others.
        /// </summary>
        public Vector2 normalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1f;
        public float horizontalNormalizedPosition { get; set; }
        public bool vertical { get; set; } = true;
        public bool horizontal { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public void StopMovement()
        {
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string m_Text = "";

        public SubmitEvent onValueChanged { get; set; } = new SubmitEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public int characterLimit { get; set; }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
    }

    public class ContentSizeFitter : UIBehaviour
    {
    }

    public class Mask : UIBehaviour
    {
    }

    public class RectMask2D : UIBehaviour
    {
    }

    public class Outline : UIBehaviour
    {
    }

    public class CanvasScaler : UIBehaviour
    {
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Computes no layout, so child sizes and positions stay as they were set.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Material : Object
    {
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    /// <summary>A texture's pixels, row 0 at the bottom; EncodeToPNG writes them as a PNG file's bytes.</summary>
    public class Texture2D : Texture
    {
        private Color32[] m_Pixels = new Color32[0];

        public Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color32[width * height];
        }

        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();
        public void SetPixels32(Color32[] colors) => m_Pixels = (Color32[])colors.Clone();
        public Color GetPixel(int x, int y) => m_Pixels[y * width + x];

        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            var png = BigGustave.PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_Pixels[y * width + x];
                    png.SetPixel(new BigGustave.Pixel(c.r, c.g, c.b, c.a, false), x, height - 1 - y);
                }
            using var stream = new System.IO.MemoryStream();
            png.Save(stream);
            return stream.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }

        /// <summary>
        /// Only the texture and rect are kept. Pivot, pixels per unit and border are dropped,
        /// though Unity's sprite keeps them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border, bool generateFallbackPhysicsShape)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }
}
