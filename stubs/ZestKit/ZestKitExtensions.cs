// Stand-in for Prime31 ZestKit (starting tweens): the ZK* extension methods on transforms and UI, and PropertyTweens.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Prime31.ZestKit
{
    public static class ZestKitExtensions
    {
        public static ITween<Vector3> ZKlocalPositionTo(this Transform self, Vector3 to, float duration) =>
            new Vector3Tween(new PropertyTarget<Vector3>(self, () => self.localPosition, v => self.localPosition = v), to, duration);

        public static ITween<Vector3> ZKlocalScaleTo(this Transform self, Vector3 to, float duration) =>
            new Vector3Tween(new PropertyTarget<Vector3>(self, () => self.localScale, v => self.localScale = v), to, duration);

        public static ITween<Vector3> ZKlocalEulersTo(this Transform self, Vector3 to, float duration) =>
            new Vector3Tween(new PropertyTarget<Vector3>(self, () => self.localEulerAngles, v => self.localEulerAngles = v), to, duration);

        public static ITween<Quaternion> ZKlocalRotationTo(this Transform self, Quaternion to, float duration) =>
            new QuaternionTween(new PropertyTarget<Quaternion>(self, () => self.localRotation, v => self.localRotation = v), to, duration);

        public static ITween<Vector2> ZKanchoredPositionTo(this RectTransform self, Vector2 to, float duration) =>
            new Vector2Tween(new PropertyTarget<Vector2>(self, () => self.anchoredPosition, v => self.anchoredPosition = v), to, duration);

        public static ITween<Vector2> ZKsizeDeltaTo(this RectTransform self, Vector2 to, float duration) =>
            new Vector2Tween(new PropertyTarget<Vector2>(self, () => self.sizeDelta, v => self.sizeDelta = v), to, duration);

        public static ITween<float> ZKalphaTo(this Graphic self, float to, float duration) =>
            new FloatTween(new PropertyTarget<float>(self, () => self.color.a, a => { Color c = self.color; c.a = a; self.color = c; }), to, duration);

        public static ITween<float> ZKalphaTo(this CanvasGroup self, float to, float duration) =>
            new FloatTween(new PropertyTarget<float>(self, () => self.alpha, a => self.alpha = a), to, duration);

        public static ITween<Color> ZKcolorTo(this Graphic self, Color to, float duration) =>
            new ColorTween(new PropertyTarget<Color>(self, () => self.color, c => self.color = c), to, duration);

        // Callers name this option either way.
        public static ITween<T> setRecycleTween<T>(this ITween<T> self, bool enableRecycling) => self.setRecycleTween(recycleTween: enableRecycling);
    }

    public static class PropertyTweens
    {
        // Tweens a float property or field of any object, found by name.
        public static ITween<float> floatPropertyTo(object self, string propertyName, float to, float duration)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo property = self.GetType().GetProperty(propertyName, flags);
            ITweenTarget<float> target;
            if (property != null)
            {
                target = new PropertyTarget<float>(self, () => (float)property.GetValue(self), v => property.SetValue(self, v));
            }
            else
            {
                FieldInfo field = self.GetType().GetField(propertyName, flags)
                    ?? throw new ArgumentException("no float property or field " + propertyName + " on " + self.GetType());
                target = new PropertyTarget<float>(self, () => (float)field.GetValue(self), v => field.SetValue(self, v));
            }
            return new FloatTween(target, to, duration);
        }
    }
}

// Some callers start transform tweens without importing Prime31.ZestKit; these reach the same methods from the global namespace.
public static class ZestKitGlobalExtensions
{
    public static Prime31.ZestKit.ITween<Vector3> ZKlocalPositionTo(this Transform self, Vector3 to, float duration) =>
        Prime31.ZestKit.ZestKitExtensions.ZKlocalPositionTo(self, to, duration);

    public static Prime31.ZestKit.ITween<Vector3> ZKlocalScaleTo(this Transform self, Vector3 to, float duration) =>
        Prime31.ZestKit.ZestKitExtensions.ZKlocalScaleTo(self, to, duration);
}
