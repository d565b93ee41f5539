// Stand-in for Prime31 ZestKit (tweens): Tween<T> with delay, ease, ping-pong loops and handlers; the typed tweens, AbstractTweenable, TweenChain and TweenParty.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31.ZestKit
{
    // Lets a TweenParty set up the tweens it drives without handing them to ZestKit.
    internal interface IDrivenTween
    {
        void prepare();
    }

    public abstract class Tween<T> : ITween<T>, IDrivenTween
    {
        protected ITweenTarget<T> _target;
        protected T _fromValue;
        protected T _toValue;
        protected float _duration;
        protected EaseType _easeType = EaseType.Linear;
        private bool _isFromValueOverridden;
        private float _delay;
        private float _timeScale = 1f;
        private LoopType _loopType;
        private int _loops;
        private int _loopsLeft;
        private float _delayBetweenLoops;
        private float _elapsedTime;
        private bool _isRunningInReverse;
        private bool _isPaused;
        private bool _recycleTween = true;
        private Action<ITween<T>> _completionHandler;
        private Action<ITween<T>> _loopCompleteHandler;

        public object context { get; private set; }

        protected Tween() { }

        protected Tween(ITweenTarget<T> target, T to, float duration)
        {
            _target = target;
            _toValue = to;
            _duration = duration;
        }

        protected abstract T lerp(T from, T to, float t);

        public ITween<T> setEaseType(EaseType easeType) { _easeType = easeType; return this; }
        public ITween<T> setDelay(float delay) { _delay = delay; return this; }
        public ITween<T> setTimeScale(float timeScale) { _timeScale = timeScale; return this; }
        public ITween<T> setCompletionHandler(Action<ITween<T>> completionHandler) { _completionHandler = completionHandler; return this; }
        public ITween<T> setLoopCompletionHandler(Action<ITween<T>> loopCompleteHandler) { _loopCompleteHandler = loopCompleteHandler; return this; }
        public ITween<T> setRecycleTween(bool recycleTween) { _recycleTween = recycleTween; return this; }
        public ITween<T> setContext(object context) { this.context = context; return this; }

        public ITween<T> setFrom(T from)
        {
            _isFromValueOverridden = true;
            _fromValue = from;
            return this;
        }

        public ITween<T> setLoops(LoopType loopType, int loops = 1, float delayBetweenLoops = 0f)
        {
            _loopType = loopType;
            _loops = loops;
            _delayBetweenLoops = delayBetweenLoops;
            return this;
        }

        public object getTargetObject() => _target.getTargetObject();

        public bool isRunning() => ZestKit.isManaged(this) && !_isPaused;

        public virtual void start()
        {
            prepare();
            ZestKit.instance.addTween(this);
        }

        void IDrivenTween.prepare() => prepare();

        private void prepare()
        {
            if (!_isFromValueOverridden)
                _fromValue = _target.getTweenedValue();
            _elapsedTime = -_delay;
            _isRunningInReverse = false;
            _isPaused = false;
            _loopsLeft = _loopType == LoopType.None ? 0 : _loops;
        }

        public void pause() => _isPaused = true;
        public void resume() => _isPaused = false;

        void ITweenable.stop(bool bringToCompletion) => stop(bringToCompletion, false);

        // Brought to completion, the tween takes its final value (a ping-pong ends back at its start) and calls its completion handler at once.
        public void stop(bool bringToCompletion = false, bool bringToCompletionImmediately = false)
        {
            if (!ZestKit.isManaged(this))
                return;
            ZestKit.instance.removeTween(this);
            if (bringToCompletion)
            {
                _elapsedTime = _duration;
                _isRunningInReverse = _loopType == LoopType.PingPong;
                applyValue();
                _completionHandler?.Invoke(this);
            }
        }

        public void jumpToElapsedTime(float elapsedTime)
        {
            _elapsedTime = Mathf.Clamp(elapsedTime, 0f, _duration);
            applyValue();
        }

        public bool tick()
        {
            if (_isPaused)
                return false;

            if (ZestKit.enableBabysitter && _target.getTargetObject() is UnityEngine.Object targetObject && targetObject == null)
                return true;

            _elapsedTime += Time.deltaTime * _timeScale;
            if (_elapsedTime < 0f)
                return false;
            if (_elapsedTime < _duration)
            {
                applyValue();
                return false;
            }

            _elapsedTime = _duration;
            applyValue();

            if (_loopType == LoopType.PingPong && !_isRunningInReverse)
            {
                // the way back of this loop
                _isRunningInReverse = true;
                _elapsedTime = 0f;
                return false;
            }

            if (_loopsLeft > 1)
            {
                _loopsLeft--;
                _isRunningInReverse = false;
                _elapsedTime = -_delayBetweenLoops;
                _loopCompleteHandler?.Invoke(this);
                return false;
            }

            ZestKit.instance.removeTween(this);
            if (_loopType != LoopType.None)
                _loopCompleteHandler?.Invoke(this);
            _completionHandler?.Invoke(this);
            // a handler may have started this tween again
            return !ZestKit.isManaged(this);
        }

        private void applyValue()
        {
            float t = _duration > 0f ? Mathf.Clamp01(_elapsedTime / _duration) : 1f;
            if (_isRunningInReverse)
                t = 1f - t;
            _target.setTweenedValue(lerp(_fromValue, _toValue, EaseHelper.ease(_easeType, t)));
        }
    }

    public class FloatTween : Tween<float>
    {
        protected FloatTween() { }
        public FloatTween(ITweenTarget<float> target, float to, float duration) : base(target, to, duration) { }
        protected override float lerp(float from, float to, float t) => from + (to - from) * t;
    }

    public class Vector2Tween : Tween<Vector2>
    {
        public Vector2Tween(ITweenTarget<Vector2> target, Vector2 to, float duration) : base(target, to, duration) { }
        protected override Vector2 lerp(Vector2 from, Vector2 to, float t) => new Vector2(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t);
    }

    public class Vector3Tween : Tween<Vector3>
    {
        public Vector3Tween(ITweenTarget<Vector3> target, Vector3 to, float duration) : base(target, to, duration) { }
        protected override Vector3 lerp(Vector3 from, Vector3 to, float t) =>
            new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t);
    }

    public class QuaternionTween : Tween<Quaternion>
    {
        public QuaternionTween(ITweenTarget<Quaternion> target, Quaternion to, float duration) : base(target, to, duration) { }
        // normalised lerp along the shorter way
        protected override Quaternion lerp(Quaternion from, Quaternion to, float t)
        {
            float sign = from.x * to.x + from.y * to.y + from.z * to.z + from.w * to.w < 0f ? -1f : 1f;
            float x = from.x + (sign * to.x - from.x) * t, y = from.y + (sign * to.y - from.y) * t;
            float z = from.z + (sign * to.z - from.z) * t, w = from.w + (sign * to.w - from.w) * t;
            float length = Mathf.Sqrt(x * x + y * y + z * z + w * w);
            return length > 0f ? new Quaternion(x / length, y / length, z / length, w / length) : to;
        }
    }

    public class ColorTween : Tween<Color>
    {
        public ColorTween(ITweenTarget<Color> target, Color to, float duration) : base(target, to, duration) { }
        protected override Color lerp(Color from, Color to, float t) =>
            new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
    }

    // A tween target made of a getter and a setter on some object.
    public class PropertyTarget<T> : ITweenTarget<T>
    {
        private readonly object _targetObject;
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;

        public PropertyTarget(object targetObject, Func<T> getter, Action<T> setter)
        {
            _targetObject = targetObject;
            _getter = getter;
            _setter = setter;
        }

        public void setTweenedValue(T value) => _setter(value);
        public T getTweenedValue() => _getter();
        public object getTargetObject() => _targetObject;
    }

    // Base for hand-written tweenables: ZestKit calls tick() each frame until it returns true.
    public abstract class AbstractTweenable : ITweenable
    {
        protected bool _isPaused;

        public abstract bool tick();

        public bool isRunning() => ZestKit.isManaged(this) && !_isPaused;

        public virtual void start()
        {
            _isPaused = false;
            ZestKit.instance.addTween(this);
        }

        public void pause() => _isPaused = true;
        public void resume() => _isPaused = false;

        public virtual void stop(bool bringToCompletion = false) => ZestKit.instance.removeTween(this);
    }

    // Runs its tweens one after another, then calls its completion handler.
    public class TweenChain : AbstractTweenable
    {
        private readonly List<ITweenable> _tweens = new List<ITweenable>();
        private int _currentTween;
        private Action<TweenChain> _completionHandler;

        public TweenChain appendTween(ITweenable tween)
        {
            _tweens.Add(tween);
            return this;
        }

        public TweenChain setCompletionHandler(Action<TweenChain> completionHandler)
        {
            _completionHandler = completionHandler;
            return this;
        }

        public override void start()
        {
            _currentTween = 0;
            if (_tweens.Count > 0)
                _tweens[0].start();
            base.start();
        }

        public override void stop(bool bringToCompletion = false)
        {
            if (!ZestKit.isManaged(this))
                return;
            base.stop(bringToCompletion);
            if (_currentTween < _tweens.Count)
                _tweens[_currentTween].stop(bringToCompletion);
            if (bringToCompletion)
                _completionHandler?.Invoke(this);
        }

        public override bool tick()
        {
            if (_isPaused)
                return false;
            if (_currentTween < _tweens.Count && _tweens[_currentTween].isRunning())
                return false;
            _currentTween++;
            if (_currentTween < _tweens.Count)
            {
                _tweens[_currentTween].start();
                return false;
            }
            ZestKit.instance.removeTween(this);
            _completionHandler?.Invoke(this);
            return !ZestKit.isManaged(this);
        }
    }

    // Runs its tweens together: its own eased time, from 0 to its duration, is the elapsed time of each tween.
    public class TweenParty : FloatTween, ITweenTarget<float>
    {
        private readonly List<ITweenControl> _tweens = new List<ITweenControl>();
        private float _currentTime;

        public TweenParty(float duration)
        {
            _target = this;
            _toValue = duration;
            _duration = duration;
            setFrom(0f);
        }

        public TweenParty addTween(ITweenControl tween)
        {
            _tweens.Add(tween);
            return this;
        }

        // Empties the party so it can be filled and started again.
        public TweenParty prepareForReuse(float duration)
        {
            _tweens.Clear();
            _toValue = duration;
            _duration = duration;
            _easeType = EaseType.Linear;
            setCompletionHandler(null);
            setLoopCompletionHandler(null);
            setLoops(LoopType.None, 0);
            setDelay(0f);
            setContext(null);
            return this;
        }

        public override void start()
        {
            foreach (ITweenControl tween in _tweens)
                if (tween is IDrivenTween driven)
                    driven.prepare();
            base.start();
        }

        void ITweenTarget<float>.setTweenedValue(float value)
        {
            _currentTime = value;
            foreach (ITweenControl tween in _tweens)
                tween.jumpToElapsedTime(value);
        }

        float ITweenTarget<float>.getTweenedValue() => _currentTime;
        object ITweenTarget<float>.getTargetObject() => null;
    }
}
