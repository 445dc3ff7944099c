// Stand-in for Prime31's ZestKit (not the real library): tweens of transforms and named properties, run each frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Prime31.ZestKit;

namespace Prime31.ZestKit
{
	/// <summary>
	/// Only three ease types, where the real ZestKit has many more; EaseHelper treats any value it
	/// has no case for as linear.
	/// </summary>
	public enum EaseType { Linear, QuartIn, ElasticOut }

	public interface ITweenable
	{
		void start();
	}

	public interface ITweenControl : ITweenable
	{
		object context { get; }
	}

	/// <summary>
	/// Only part of the real ITween: options such as loops, time-scale independence and tween
	/// recycling have no setters here.
	/// </summary>
	public interface ITween<T> : ITweenControl where T : struct
	{
		ITween<T> setEaseType(EaseType easeType);
		ITween<T> setAnimationCurve(AnimationCurve animationCurve);
		ITween<T> setDelay(float delay);
		ITween<T> setCompletionHandler(Action<ITween<T>> completionHandler);
		ITween<T> setContext(object context);
		ITween<T> setNextTween(ITweenable nextTween);
		ITween<T> setIsRelative();
	}

	internal static class EaseHelper
	{
		public static float ease(EaseType easeType, float t)
		{
			switch (easeType)
			{
				case EaseType.QuartIn:
					return t * t * t * t;
				case EaseType.ElasticOut:
					if (t <= 0f || t >= 1f)
						return t <= 0f ? 0f : 1f;
					// Decaying sine with period 0.3, phase chosen so the curve starts at 0.
					return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * Mathf.PI / 0.3f) + 1f;
				default:
					return t;
			}
		}
	}

	public class ZestKit
	{
		public static readonly ZestKit instance = new ZestKit();

		List<ITweenTarget> mActiveTweens = new List<ITweenTarget>();

		ZestKit()
		{
			// Ticks from the engine's frame callback rather than from a MonoBehaviour's update as
			// in the real library.
			Engine.onFrame += update;
			Engine.onReset += () =>
			{
				foreach (ITweenTarget tween in mActiveTweens.ToArray())
					tween.stop(false);
			};
		}

		void update()
		{
			foreach (ITweenTarget tween in mActiveTweens.ToArray())
			{
				if (tween.isRunning() && tween.tick() && !tween.isRunning())
					mActiveTweens.Remove(tween);
			}
		}

		internal void addTween(ITweenTarget tween)
		{
			if (!mActiveTweens.Contains(tween))
				mActiveTweens.Add(tween);
		}

		internal void removeTween(ITweenTarget tween)
		{
			mActiveTweens.Remove(tween);
		}

		public void stopAllTweensWithTarget(object target, bool bringToCompletion = false)
		{
			foreach (ITweenTarget tween in mActiveTweens.ToArray())
			{
				if (ReferenceEquals(tween.target, target))
					tween.stop(bringToCompletion);
			}
		}
	}

	internal interface ITweenTarget : ITweenable
	{
		object target { get; }
		bool tick();
		bool isRunning();
		void stop(bool bringToCompletion);
	}

	// One tween: reads its from-value at start(), eases toward the to-value after the delay.
	internal class Tween<T> : ITween<T>, ITweenTarget where T : struct
	{
		object mTarget;
		Func<T> mGetter;
		Action<T> mSetter;
		Func<T, T, float, T> mLerp;
		Func<T, T, T> mAdd;
		T mFrom, mTo, mTargetValue;
		float mDuration, mDelay, mElapsed;
		EaseType mEaseType = EaseType.QuartIn;
		AnimationCurve mAnimationCurve;
		bool mIsRelative, mIsRunning;
		Action<ITween<T>> mCompletionHandler;
		ITweenable mNextTween;

		public object context { get; private set; }
		public object target { get { return mTarget; } }

		public Tween(object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, Func<T, T, T> add, T to, float duration)
		{
			mTarget = target;
			mGetter = getter;
			mSetter = setter;
			mLerp = lerp;
			mAdd = add;
			mTo = to;
			mDuration = duration;
		}

		public ITween<T> setEaseType(EaseType easeType) { mEaseType = easeType; return this; }
		public ITween<T> setAnimationCurve(AnimationCurve animationCurve) { mAnimationCurve = animationCurve; return this; }
		public ITween<T> setDelay(float delay) { mDelay = delay; return this; }
		public ITween<T> setCompletionHandler(Action<ITween<T>> completionHandler) { mCompletionHandler = completionHandler; return this; }
		public ITween<T> setContext(object context) { this.context = context; return this; }
		public ITween<T> setNextTween(ITweenable nextTween) { mNextTween = nextTween; return this; }
		public ITween<T> setIsRelative() { mIsRelative = true; return this; }

		public bool isRunning() { return mIsRunning; }

		public void start()
		{
			if (targetDestroyed())
				return;
			mFrom = mGetter();
			mTargetValue = mIsRelative ? mAdd(mFrom, mTo) : mTo;
			mElapsed = 0f;
			mIsRunning = true;
			ZestKit.instance.addTween(this);
		}

		public void stop(bool bringToCompletion)
		{
			ZestKit.instance.removeTween(this);
			if (bringToCompletion && mIsRunning)
			{
				mElapsed = mDelay + mDuration;
				tick();
			}
			mIsRunning = false;
		}

		bool targetDestroyed()
		{
			var obj = mTarget as UnityEngine.Object;
			return !ReferenceEquals(obj, null) && obj == null;
		}

		// Advances by Time.deltaTime; true once finished (or its target is gone).
		public bool tick()
		{
			if (targetDestroyed())
			{
				mIsRunning = false;
				return true;
			}
			// Always uses scaled Time.deltaTime, where the real ZestKit can also run a tween on
			// unscaled time.
			mElapsed += Time.deltaTime;
			if (mElapsed < mDelay)
				return false;
			float t = mDuration > 0f ? Mathf.Min(1f, (mElapsed - mDelay) / mDuration) : 1f;
			float eased = mAnimationCurve != null ? mAnimationCurve.Evaluate(t) : EaseHelper.ease(mEaseType, t);
			mSetter(t >= 1f ? mLerp(mFrom, mTargetValue, 1f) : mLerp(mFrom, mTargetValue, eased));
			if (t < 1f)
				return false;
			mIsRunning = false;
			if (mCompletionHandler != null)
				mCompletionHandler(this);
			if (mNextTween != null)
				mNextTween.start();
			return true;
		}
	}

	internal static class TweenMath
	{
		public static float lerp(float a, float b, float t) { return a + (b - a) * t; }
		public static float add(float a, float b) { return a + b; }
		public static Vector3 lerp(Vector3 a, Vector3 b, float t) { return new Vector3(lerp(a.x, b.x, t), lerp(a.y, b.y, t), lerp(a.z, b.z, t)); }
		public static Vector3 add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Color lerp(Color a, Color b, float t) { return new Color(lerp(a.r, b.r, t), lerp(a.g, b.g, t), lerp(a.b, b.b, t), lerp(a.a, b.a, t)); }
		public static Color add(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
		public static Quaternion lerp(Quaternion a, Quaternion b, float t) { return Quaternion.Slerp(a, b, t); }
		public static Quaternion add(Quaternion a, Quaternion b) { return a * b; }

		public static Tween<Vector3> vector3(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 to, float duration)
		{
			return new Tween<Vector3>(target, getter, setter, lerp, add, to, duration);
		}
	}

	public static class PropertyTweens
	{
		// Getter and setter for a property or field of that name, public or not.
		static void accessors<T>(object self, string propertyName, out Func<T> getter, out Action<T> setter)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			PropertyInfo property = self.GetType().GetProperty(propertyName, flags);
			if (property != null)
			{
				getter = () => (T)property.GetValue(self);
				setter = v => property.SetValue(self, v);
				return;
			}
			FieldInfo field = self.GetType().GetField(propertyName, flags);
			if (field == null)
				throw new ArgumentException(self.GetType() + " has no property or field " + propertyName);
			getter = () => (T)field.GetValue(self);
			setter = v => field.SetValue(self, v);
		}

		public static ITween<Color> colorPropertyTo(object self, string propertyName, Color to, float duration)
		{
			Func<Color> getter; Action<Color> setter;
			accessors(self, propertyName, out getter, out setter);
			return new Tween<Color>(self, getter, setter, TweenMath.lerp, TweenMath.add, to, duration);
		}

		public static ITween<Vector3> vector3PropertyTo(object self, string propertyName, Vector3 to, float duration)
		{
			Func<Vector3> getter; Action<Vector3> setter;
			accessors(self, propertyName, out getter, out setter);
			return TweenMath.vector3(self, getter, setter, to, duration);
		}

		public static ITween<float> floatPropertyTo(object self, string propertyName, float to, float duration)
		{
			Func<float> getter; Action<float> setter;
			accessors(self, propertyName, out getter, out setter);
			return new Tween<float>(self, getter, setter, TweenMath.lerp, TweenMath.add, to, duration);
		}
	}
}

// Global, as LevelTransition calls these with no using for ZestKit.
public static class TransformTweenExtensions
{
	public static ITween<Vector3> ZKpositionTo(this Transform self, Vector3 to, float duration = 0.3f)
	{
		return TweenMath.vector3(self, () => self.position, v => self.position = v, to, duration);
	}

	public static ITween<Vector3> ZKlocalPositionTo(this Transform self, Vector3 to, float duration = 0.3f)
	{
		return TweenMath.vector3(self, () => self.localPosition, v => self.localPosition = v, to, duration);
	}

	public static ITween<Vector3> ZKlocalScaleTo(this Transform self, Vector3 to, float duration = 0.3f)
	{
		return TweenMath.vector3(self, () => self.localScale, v => self.localScale = v, to, duration);
	}

	public static ITween<Vector3> ZKlocalEulersTo(this Transform self, Vector3 to, float duration = 0.3f)
	{
		return TweenMath.vector3(self, () => self.localEulerAngles, v => self.localEulerAngles = v, to, duration);
	}

	public static ITween<Quaternion> ZKlocalRotationTo(this Transform self, Quaternion to, float duration = 0.3f)
	{
		return new Tween<Quaternion>(self, () => self.localRotation, v => self.localRotation = v, TweenMath.lerp, TweenMath.add, to, duration);
	}
}
