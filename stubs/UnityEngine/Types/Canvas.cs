// Stand-in for UnityEngine (Unity engine API), written for this port: Canvas and CanvasGroup (hold values).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
        // a property, as in Unity: the scene leaves it unset for overlay canvases
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
