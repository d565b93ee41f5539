// Stand-in for Prime31 ZestKit (core): the updater that ticks running tweens each frame, the tween interfaces, ease and loop types.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31.ZestKit
{
    public enum EaseType { Linear, QuadOut, QuintOut, SineIn, SineOut, SineInOut, ExpoIn, ExpoOut, CircOut, CircleOut, BackOut, PunchIn }

    // PingPong: each loop runs there and back.
    public enum LoopType { None, PingPong }

    public interface ITweenable
    {
        // Advances one frame; true when the tweenable is done.
        bool tick();
        bool isRunning();
        void start();
        void pause();
        void resume();
        void stop(bool bringToCompletion = false);
    }

    public interface ITweenControl : ITweenable
    {
        object context { get; }
        void stop(bool bringToCompletion = false, bool bringToCompletionImmediately = false);
        void jumpToElapsedTime(float elapsedTime);
        object getTargetObject();
    }

    public interface ITween<T> : ITweenControl
    {
        ITween<T> setEaseType(EaseType easeType);
        ITween<T> setDelay(float delay);
        ITween<T> setTimeScale(float timeScale);
        ITween<T> setCompletionHandler(Action<ITween<T>> completionHandler);
        ITween<T> setLoops(LoopType loopType, int loops = 1, float delayBetweenLoops = 0f);
        ITween<T> setLoopCompletionHandler(Action<ITween<T>> loopCompleteHandler);
        ITween<T> setFrom(T from);
        ITween<T> setRecycleTween(bool recycleTween);
        ITween<T> setContext(object context);
    }

    public interface ITweenTarget<T>
    {
        void setTweenedValue(T value);
        T getTweenedValue();
        object getTargetObject();
    }

    public class ZestKit : MonoBehaviour
    {
        // When on, tweens whose target object was destroyed are dropped instead of driving it.
        public static bool enableBabysitter;

        private static ZestKit _instance;
        private readonly List<ITweenable> _activeTweens = new List<ITweenable>();

        public static ZestKit instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject("ZestKit");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<ZestKit>();
                }
                return _instance;
            }
        }

        public void addTween(ITweenable tween)
        {
            if (!_activeTweens.Contains(tween))
                _activeTweens.Add(tween);
        }

        public void removeTween(ITweenable tween) => _activeTweens.Remove(tween);

        internal static bool isManaged(ITweenable tween) => _instance != null && _instance._activeTweens.Contains(tween);

        void Update()
        {
            // Completion handlers may start or stop tweens, so run over a copy.
            foreach (ITweenable tween in _activeTweens.ToArray())
            {
                if (_activeTweens.Contains(tween) && tween.tick())
                    removeTween(tween);
            }
        }
    }

    internal static class EaseHelper
    {
        public static float ease(EaseType easeType, float t)
        {
            switch (easeType)
            {
                case EaseType.QuadOut: return 1f - (1f - t) * (1f - t);
                case EaseType.QuintOut: return 1f - Mathf.Pow(1f - t, 5f);
                case EaseType.SineIn: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
                case EaseType.SineOut: return Mathf.Sin(t * Mathf.PI * 0.5f);
                case EaseType.SineInOut: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case EaseType.ExpoIn: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case EaseType.ExpoOut: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case EaseType.CircOut:
                case EaseType.CircleOut: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case EaseType.BackOut:
                    {
                        const float s = 1.70158f;
                        float u = t - 1f;
                        return 1f + (s + 1f) * u * u * u + s * u * u;
                    }
                // A punch goes out to the target and comes back to the start.
                case EaseType.PunchIn: return Mathf.Sin(t * Mathf.PI);
                default: return t;
            }
        }
    }
}
