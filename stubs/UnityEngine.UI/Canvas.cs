// Stand-in for UnityEngine's UI module (Canvas, CanvasGroup): they hold their settings and draw nothing.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}
