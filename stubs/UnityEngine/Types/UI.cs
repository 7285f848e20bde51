// Stand-in for UnityEngine.UI (Unity engine API), written for this port: the UI components hold their
// values and draw nothing; buttons are pressed by the host (Host.Click), events fire on value changes.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;

        public RectTransform rectTransform => transform as RectTransform;

        public virtual void SetNativeSize() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite;
        public Type type;
        float fill = 1f;

        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }

        // the sprite's pixel size; blank placeholder sprites have none, so the size stays
        public override void SetNativeSize()
        {
            var rt = rectTransform;
            if (sprite != null && rt != null && sprite.rect.width > 0 && sprite.rect.height > 0)
                rt.sizeDelta = sprite.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public struct SpriteState
    {
        public Sprite pressedSprite, disabledSprite;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public SpriteState spriteState;
        Graphic graphic;

        // by default the Graphic on the same object, as Unity sets it up
        public Graphic targetGraphic
        {
            get => graphic != null ? graphic : GetComponent<Graphic>();
            set => graphic = value;
        }

        // a scene's button carries the Image it was made with; a blank stand-in object gets one on first use
        public Image image
        {
            get
            {
                if (targetGraphic == null && gameObject != null)
                    graphic = gameObject.AddComponent<Image>();
                return targetGraphic as Image;
            }
            set => graphic = value;
        }
    }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        float min, max = 1f, current;

        public float maxValue { get => max; set { max = value; Set(current); } }
        public float value { get => current; set => Set(value); }

        // clamped to the range; onValueChanged fires on a change
        void Set(float v)
        {
            v = Mathf.Clamp(v, min, max);
            if (v == current)
                return;
            current = v;
            onValueChanged.Invoke(v);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [System.Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool vertical = true;
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 lastPosition;

        // a drag on the list (which fills the screen) moves its content by the drag's distance
        void Update()
        {
            if (vertical && content != null && Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
                content.anchoredPosition += new Vector2(0, Input.GetTouch(0).deltaPosition.y);
        }

        // as Unity at the frame's end: a grid sizes its content, the content is kept within the scroll range, and a
        // moved content (also by code setting its anchoredPosition) fires onValueChanged
        void LateUpdate()
        {
            if (content == null)
                return;
            var grid = content.GetComponent<GridLayoutGroup>();
            if (grid != null)
                content.sizeDelta = new Vector2(content.sizeDelta.x, grid.PreferredHeight());
            float range = Mathf.Max(0, content.rect.height - View().rect.height);
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, Mathf.Clamp(content.anchoredPosition.y, 0, range));
            if (content.anchoredPosition == lastPosition)
                return;
            lastPosition = content.anchoredPosition;
            onValueChanged.Invoke(NormalizedPosition());
        }

        RectTransform View()
        {
            return viewport != null ? viewport : transform as RectTransform;
        }

        // content anchored at the top-left: y 1 = top, 0 = bottom; x 0 = left
        Vector2 NormalizedPosition()
        {
            RectTransform view = View();
            float w = content.rect.width - view.rect.width, h = content.rect.height - view.rect.height;
            return new Vector2(w > 0 ? -content.anchoredPosition.x / w : 0f, h > 0 ? 1f - content.anchoredPosition.y / h : 0f);
        }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public int constraintCount = 2;

        // as Unity's layout with a content size fitter: rows of its active children, each cell height and spacing
        // high, below the top padding
        internal float PreferredHeight()
        {
            int cells = 0;
            foreach (Transform child in transform)
                if (child.gameObject.activeSelf) cells++;
            return padding.top + (cells + constraintCount - 1) / constraintCount * (cellSize.y + spacing.y);
        }
    }

    public class ContentSizeFitter : UIBehaviour { }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}
