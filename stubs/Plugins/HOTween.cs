// Stand-in for the HOTween tween library (not its code): a small working replacement. A tween
// moves public fields or properties (float, int, Color, Vector3; a Quaternion property takes a
// Vector3 end value as Euler angles) from their value at the start to the end value over the
// duration, on the engine's frames; progress is linear whatever the ease.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    public enum EaseType { Linear, EaseInOutElastic, EaseInOutBounce }

    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal GameObject completeTarget;
        internal string completeMethod;
        internal object[] completeArgs;

        public TweenParms Prop(string propertyName, object endValue)
        {
            props.Add(new KeyValuePair<string, object>(propertyName, endValue));
            return this;
        }

        public TweenParms Ease(EaseType easeType) => this;

        /// <summary>At the end, sends the method with its first argument to the GameObject.</summary>
        public TweenParms OnComplete(GameObject target, string methodName, params object[] args)
        {
            completeTarget = target;
            completeMethod = methodName;
            completeArgs = args;
            return this;
        }
    }

    public class Tweener
    {
        internal object target;
        internal float duration, elapsed;
        internal List<Property> properties;
        internal TweenParms parms;

        internal class Property
        {
            public MemberInfo member;
            public object from, to;
            public bool euler;

            public object Value(float t)
            {
                switch (from)
                {
                    case float f: return Mathf.Lerp(f, Convert.ToSingle(to), t);
                    case int i: return Mathf.RoundToInt(Mathf.Lerp(i, Convert.ToSingle(to), t));
                    case Color c: return Color.Lerp(c, (Color)to, t);
                    case Vector3 v: return euler ? (object)Quaternion.Euler(Vector3.Lerp(v, (Vector3)to, t)) : Vector3.Lerp(v, (Vector3)to, t);
                    default: return t < 1f ? from : to;
                }
            }
        }
    }

    public static class HOTween
    {
        static readonly List<Tweener> tweens = new List<Tweener>();
        static bool overwrite;
        static GameObject runner;

        /// <summary>
        /// All three arguments are ignored in this stub: the runner object is made on the first To
        /// call, and overwriting depends only on EnableOverwriteManager. HOTween's own Init uses
        /// them to set up its permanent instance and the overwrite manager.
        /// </summary>
        public static void Init(bool permanentInstance, bool renameInstanceToCountTweens, bool allowOverwriteManager) { }

        /// <summary>With overwrite on, a new tween of a property stops older tweens of that property
        /// of the same target.</summary>
        public static void EnableOverwriteManager(bool enable) => overwrite = enable;

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            if (!runner)
            {
                runner = new GameObject("HOTween");
                runner.AddComponent<TweenRunner>();
                UnityEngine.Object.DontDestroyOnLoad(runner);
            }
            var tween = new Tweener { target = target, duration = duration, parms = parms, properties = new List<Tweener.Property>() };
            foreach (var prop in parms.props)
            {
                MemberInfo member = target.GetType().GetMember(prop.Key, BindingFlags.Public | BindingFlags.Instance).First();
                object from = Get(target, member);
                bool euler = from is Quaternion;
                if (euler) from = ((Quaternion)from).eulerAngles;
                tween.properties.Add(new Tweener.Property { member = member, from = from, to = prop.Value, euler = euler });
                if (overwrite)
                    foreach (Tweener older in tweens.Where(o => ReferenceEquals(o.target, target)))
                        older.properties.RemoveAll(p => p.member == member);
            }
            tweens.RemoveAll(o => o.properties.Count == 0);
            tweens.Add(tween);
            return tween;
        }

        static object Get(object target, MemberInfo member)
            => member is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)member).GetValue(target);

        static void Set(object target, MemberInfo member, object value)
        {
            if (member is PropertyInfo p) p.SetValue(target, value);
            else ((FieldInfo)member).SetValue(target, value);
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                if (!tweens.Contains(tween)) continue;
                if (tween.target is UnityEngine.Object o && !o)
                {
                    tweens.Remove(tween);
                    continue;
                }
                tween.elapsed += deltaTime;
                float t = tween.duration > 0f ? Mathf.Clamp01(tween.elapsed / tween.duration) : 1f;
                foreach (Tweener.Property property in tween.properties) Set(tween.target, property.member, property.Value(t));
                if (t < 1f) continue;
                tweens.Remove(tween);
                TweenParms parms = tween.parms;
                if (parms.completeTarget)
                    parms.completeTarget.SendMessage(parms.completeMethod, parms.completeArgs.Length > 0 ? parms.completeArgs[0] : null);
            }
        }
    }

    /// <summary>The hidden object whose frames update the tweens, as the library's own does.</summary>
    class TweenRunner : MonoBehaviour
    {
        void Update() => HOTween.Update(Time.deltaTime);
    }
}
