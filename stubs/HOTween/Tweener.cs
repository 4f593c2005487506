// Part of the small working replacement of Holoville.HOTween (stubs/HOTween), written from its
// callers and HOTween's documented behaviour, not from its source: a tween of public fields and
// properties found by name through reflection (float, int, Vector2, Vector3, Color and
// Quaternion through its Euler angles), with Robert Penner's easing equations.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween {
	public class Tweener : ABSTweenComponent {
		readonly object target;
		readonly float duration;
		readonly EaseType easeType;
		readonly List<TweenedMember> members = new List<TweenedMember>();
		bool started;

		internal Tweener(object target, float duration, TweenParms parms, bool from) {
			if (parms == null) {
				parms = new TweenParms();
			}
			parms.ApplyTo(this);
			this.target = target;
			this.duration = duration;
			easeType = parms.easeType;
			if (target == null) {
				Debug.LogError("HOTween: the target of a tween is null");
				return;
			}
			foreach (KeyValuePair<string, object> prop in parms.props) {
				TweenedMember member = TweenedMember.Find(target, prop.Key, prop.Value);
				if (member != null) {
					members.Add(member);
				}
			}
			if (from) {
				// The given values become the start, the current ones the end.
				foreach (TweenedMember member in members) {
					member.start = member.end;
					member.end = member.Read(target);
					member.Write(target, member.start);
				}
				started = true;
			}
		}

		internal override float Duration {
			get { return duration; }
		}

		internal override bool TargetGone {
			get {
				UnityEngine.Object unityObject = target as UnityEngine.Object;
				return (object)unityObject != null && unityObject == null;
			}
		}

		internal override void Apply(float loopTime) {
			if (!started) {
				// A To tween takes its start values when it first runs.
				foreach (TweenedMember member in members) {
					member.start = member.Read(target);
				}
				started = true;
			}
			float ratio = Easing.Evaluate(easeType, duration > 0 ? loopTime / duration : 1);
			foreach (TweenedMember member in members) {
				member.Write(target, member.Lerp(ratio));
			}
		}

		enum Kind { Float, Int, Vector2, Vector3, Color, Quaternion }

		/// <summary>
		/// Only these six member types can be tweened in this stub, and any other type is logged as
		/// an error and skipped, while HOTween itself also has plug-ins for types such as Vector4,
		/// Rect and string.
		/// </summary>
		static readonly Dictionary<Type, Kind> kinds = new Dictionary<Type, Kind> {
			{ typeof(float), Kind.Float }, { typeof(int), Kind.Int }, { typeof(Vector2), Kind.Vector2 },
			{ typeof(Vector3), Kind.Vector3 }, { typeof(Color), Kind.Color }, { typeof(Quaternion), Kind.Quaternion }
		};

		class TweenedMember {
			FieldInfo field;
			PropertyInfo property;
			Kind kind;
			internal float[] start;
			internal float[] end;

			internal static TweenedMember Find(object target, string name, object endValue) {
				TweenedMember m = new TweenedMember();
				const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
				// Walks up the hierarchy so that a member hidden with `new` is no ambiguity.
				for (Type t = target.GetType(); t != null && m.field == null && m.property == null; t = t.BaseType) {
					PropertyInfo p = t.GetProperty(name, flags);
					if (p != null && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0) {
						m.property = p;
					} else {
						m.field = t.GetField(name, flags);
					}
				}
				if (m.field == null && m.property == null) {
					Debug.LogError("HOTween: " + target.GetType().Name + " has no public field or property " + name);
					return null;
				}
				Type type = m.field != null ? m.field.FieldType : m.property.PropertyType;
				if (!kinds.TryGetValue(type, out m.kind)) {
					Debug.LogError("HOTween: cannot tween " + name + " of type " + type.Name);
					return null;
				}
				try {
					m.end = m.ToFloats(endValue);
				} catch (Exception) {
					Debug.LogError("HOTween: " + endValue + " is no value for " + name + " of type " + type.Name);
					return null;
				}
				return m;
			}

			internal float[] Read(object target) {
				return ToFloats(field != null ? field.GetValue(target) : property.GetValue(target, null));
			}

			internal void Write(object target, float[] values) {
				object value = FromFloats(values);
				if (field != null) {
					field.SetValue(target, value);
				} else {
					property.SetValue(target, value, null);
				}
			}

			internal float[] Lerp(float ratio) {
				float[] v = new float[start.Length];
				for (int i = 0; i < v.Length; i++) {
					float to = end[i];
					if (kind == Kind.Quaternion) {
						// Euler angles turn the short way round.
						float delta = (to - start[i]) % 360f;
						if (delta > 180f) {
							delta -= 360f;
						} else if (delta < -180f) {
							delta += 360f;
						}
						to = start[i] + delta;
					}
					v[i] = start[i] + (to - start[i]) * ratio;
				}
				return v;
			}

			float[] ToFloats(object value) {
				switch (kind) {
				case Kind.Float:
				case Kind.Int:
					return new float[] { Convert.ToSingle(value) };
				case Kind.Vector2:
					Vector2 v2 = (Vector2)value;
					return new float[] { v2.x, v2.y };
				case Kind.Vector3:
					Vector3 v3 = (Vector3)value;
					return new float[] { v3.x, v3.y, v3.z };
				case Kind.Color:
					Color c = (Color)value;
					return new float[] { c.r, c.g, c.b, c.a };
				default:
					Vector3 e = ((Quaternion)value).eulerAngles;
					return new float[] { e.x, e.y, e.z };
				}
			}

			object FromFloats(float[] v) {
				switch (kind) {
				case Kind.Float:
					return v[0];
				case Kind.Int:
					return (int)Math.Round(v[0], MidpointRounding.AwayFromZero);
				case Kind.Vector2:
					return new Vector2(v[0], v[1]);
				case Kind.Vector3:
					return new Vector3(v[0], v[1], v[2]);
				case Kind.Color:
					return new Color(v[0], v[1], v[2], v[3]);
				default:
					return Quaternion.Euler(new Vector3(v[0], v[1], v[2]));
				}
			}
		}
	}

	// Robert Penner's easing equations, for a ratio of elapsed time from 0 to 1.
	static class Easing {
		internal static float Evaluate(EaseType type, float t) {
			const float halfPi = (float)(Math.PI / 2);
			switch (type) {
			case EaseType.EaseInSine:
				return 1 - (float)Math.Cos(t * halfPi);
			case EaseType.EaseOutSine:
				return (float)Math.Sin(t * halfPi);
			case EaseType.EaseInQuad:
				return t * t;
			case EaseType.EaseOutQuad:
				return -t * (t - 2);
			case EaseType.EaseInCubic:
				return t * t * t;
			case EaseType.EaseOutCubic:
				t -= 1;
				return t * t * t + 1;
			case EaseType.EaseInOutCubic:
				if (t < 0.5f) {
					return 4 * t * t * t;
				}
				t = 2 * t - 2;
				return t * t * t / 2 + 1;
			case EaseType.EaseInCirc:
				return 1 - (float)Math.Sqrt(Math.Max(0, 1 - t * t));
			case EaseType.EaseOutBack:
				const float s = 1.70158f;
				t -= 1;
				return t * t * ((s + 1) * t + s) + 1;
			case EaseType.EaseOutBounce:
				if (t < 1 / 2.75f) {
					return 7.5625f * t * t;
				} else if (t < 2 / 2.75f) {
					t -= 1.5f / 2.75f;
					return 7.5625f * t * t + 0.75f;
				} else if (t < 2.5f / 2.75f) {
					t -= 2.25f / 2.75f;
					return 7.5625f * t * t + 0.9375f;
				}
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			default:
				return t;
			}
		}
	}
}
