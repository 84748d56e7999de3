// Stand-in for iTween (the tweening library): real tweens over frames. Each tween is an iTween component on
// the tweened object that moves its value a little every Update and sends its callbacks with SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInQuart, easeOutQuart, easeInOutQuart,
		easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine,
		easeOutExpo,
		easeInOutCirc,
		linear,
		easeInBack, easeOutBack,
		easeInElastic, easeOutElastic,
	}

	enum Kind { MoveTo, MoveBy, ScaleTo, RotateTo, RotateBy, ColorTo, ValueTo }

	// A renderer, sprite or text whose colour a ColorTo/FadeTo changes.
	class ColorTarget
	{
		public Component component;
		public Color from;
		public Color to;
	}

	Kind kind;
	Hashtable args;
	float time;
	float delay;
	EaseType easeType;
	bool isLocal;
	bool ignoreTimeScale;

	bool running;
	bool done;
	float elapsed;
	float lastEased;

	Vector3 from3;
	Vector3 to3;
	List<ColorTarget> colors;
	object fromValue;
	object toValue;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateTo); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateBy); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ColorTo); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ValueTo); }

	// FadeTo is a ColorTo of the alpha.
	public static void FadeTo(GameObject target, Hashtable args)
	{
		Hashtable copy = Lower(args);
		object alpha = Get(copy, "alpha");
		if (alpha != null)
		{
			copy["a"] = alpha;
		}
		Launch(target, copy, Kind.ColorTo);
	}

	// Removes the tweens of that object.
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (!tween.done)
			{
				tween.done = true;
				Destroy(tween);
			}
		}
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = Lower(args);
		// Only "time" sets the length: a "speed" argument, which real iTween accepts in its place,
		// is ignored here, and so is "looptype", so each tween plays once.
		tween.time = tween.Float("time", 1f);
		tween.delay = tween.Float("delay", 0f);
		tween.isLocal = tween.Bool("islocal", false);
		tween.ignoreTimeScale = tween.Bool("ignoretimescale", false);
		tween.easeType = EaseType.easeOutExpo;
		object ease = tween.Arg("easetype");
		if (ease is EaseType)
		{
			tween.easeType = (EaseType)ease;
		}
		else if (ease != null)
		{
			EaseType parsed;
			if (Enum.TryParse(ease.ToString(), true, out parsed))
			{
				tween.easeType = parsed;
			}
		}
	}

	// Keys in lower case, so "isLocal" reads as "islocal".
	static Hashtable Lower(Hashtable args)
	{
		Hashtable lower = new Hashtable();
		foreach (DictionaryEntry e in args)
		{
			lower[e.Key.ToString().ToLowerInvariant()] = e.Value;
		}
		return lower;
	}

	static object Get(Hashtable hash, string key)
	{
		return hash.ContainsKey(key) ? hash[key] : null;
	}

	object Arg(string key) { return Get(args, key); }
	float Float(string key, float byDefault) { object o = Arg(key); return o == null ? byDefault : Convert.ToSingle(o); }
	bool Bool(string key, bool byDefault) { object o = Arg(key); return o is bool ? (bool)o : byDefault; }

	void Update()
	{
		if (done)
		{
			return;
		}
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!running)
		{
			if (delay > 0f)
			{
				delay -= dt;
				if (delay > 0f)
				{
					return;
				}
			}
			Begin();
			if (done)
			{
				return;
			}
		}
		else
		{
			elapsed += dt;
		}
		float percent = time <= 0f ? 1f : Math.Min(1f, elapsed / time);
		Apply(Ease(easeType, percent));
		// No "onstartparams" or "onupdateparams" is read, unlike real iTween: onstart always goes
		// without a parameter, and onupdate carries one only for ValueTo, its current value.
		Callback("onupdate", kind == Kind.ValueTo ? CurrentValue(Ease(easeType, percent)) : null);
		if (percent >= 1f && !done)
		{
			done = true;
			Destroy(this);
			Callback("oncomplete", Arg("oncompleteparams"));
		}
	}

	// Start values are read when the tween starts (after its delay); a running tween of the same kind on
	// the object gives way to it (not for ValueTo, MoveBy and RotateBy, which can run side by side).
	void Begin()
	{
		running = true;
		if (kind != Kind.ValueTo && kind != Kind.MoveBy && kind != Kind.RotateBy)
		{
			foreach (iTween other in GetComponents<iTween>())
			{
				if (other != this && other.running && !other.done && other.kind == kind)
				{
					other.done = true;
					Destroy(other);
				}
			}
		}
		switch (kind)
		{
		case Kind.MoveTo:
			from3 = isLocal ? transform.localPosition : transform.position;
			to3 = Target3(from3, "position");
			break;
		case Kind.ScaleTo:
			from3 = transform.localScale;
			to3 = Target3(from3, "scale");
			break;
		case Kind.RotateTo:
			from3 = isLocal ? transform.localEulerAngles : transform.eulerAngles;
			to3 = Target3(from3, "rotation");
			break;
		case Kind.MoveBy:
			to3 = By();
			break;
		case Kind.RotateBy:
			// In whole turns.
			from3 = transform.localEulerAngles;
			to3 = By() * 360f;
			break;
		case Kind.ColorTo:
			BeginColors();
			break;
		case Kind.ValueTo:
			fromValue = Arg("from");
			toValue = Arg("to");
			break;
		}
		Callback("onstart", null);
	}

	// The end value: the whole vector under key, else start with x/y/z replaced where given.
	Vector3 Target3(Vector3 start, string key)
	{
		object whole = Arg(key);
		// A Transform under key, which real iTween also accepts as the target, is not a Vector3
		// here, so it falls back to the start value.
		Vector3 v = whole is Vector3 ? (Vector3)whole : start;
		return new Vector3(Float("x", v.x), Float("y", v.y), Float("z", v.z));
	}

	// MoveBy and RotateBy: the amount on x/y/z.
	Vector3 By()
	{
		return new Vector3(Float("x", 0f), Float("y", 0f), Float("z", 0f));
	}

	void BeginColors()
	{
		colors = new List<ColorTarget>();
		List<Component> found = new List<Component>();
		// Children are always included here; real iTween's "includechildren" argument is not read.
		found.AddRange(GetComponentsInChildren<Renderer>(true));
		found.AddRange(GetComponentsInChildren<TextMesh>(true));
		foreach (Component c in found)
		{
			ColorTarget t = new ColorTarget();
			t.component = c;
			t.from = GetColor(c);
			Color to = Arg("color") is Color ? (Color)Arg("color") : t.from;
			t.to = new Color(Float("r", to.r), Float("g", to.g), Float("b", to.b), Float("a", to.a));
			colors.Add(t);
		}
	}

	static Color GetColor(Component c)
	{
		if (c is SpriteRenderer) return ((SpriteRenderer)c).color;
		if (c is TextMesh) return ((TextMesh)c).color;
		return ((Renderer)c).material.color;
	}

	static void SetColor(Component c, Color color)
	{
		if (c is SpriteRenderer) ((SpriteRenderer)c).color = color;
		else if (c is TextMesh) ((TextMesh)c).color = color;
		else ((Renderer)c).material.color = color;
	}

	void Apply(float e)
	{
		switch (kind)
		{
		case Kind.MoveTo:
			if (isLocal) transform.localPosition = Lerp(from3, to3, e);
			else transform.position = Lerp(from3, to3, e);
			break;
		case Kind.ScaleTo:
			transform.localScale = Lerp(from3, to3, e);
			break;
		case Kind.RotateTo:
			if (isLocal) transform.localEulerAngles = Lerp(from3, to3, e);
			else transform.eulerAngles = Lerp(from3, to3, e);
			break;
		// Always in the object's own space: a "space" argument, which real iTween reads for
		// MoveBy, is ignored here.
		case Kind.MoveBy:
			// By the part of the amount eased since last frame, in the object's own space.
			transform.Translate(Lerp(Vector3.zero, to3, e - lastEased));
			break;
		case Kind.RotateBy:
			transform.localEulerAngles = Lerp(from3, new Vector3(from3.x + to3.x, from3.y + to3.y, from3.z + to3.z), e);
			break;
		case Kind.ColorTo:
			foreach (ColorTarget t in colors)
			{
				if (t.component != null)
				{
					SetColor(t.component, Lerp(t.from, t.to, e));
				}
			}
			break;
		}
		lastEased = e;
	}

	// ValueTo's value now: float or Color, as "from" and "to" are.
	object CurrentValue(float e)
	{
		// Only float and Color are handled; real iTween's ValueTo also takes Vector2, Vector3 and
		// Rect, which throw InvalidCastException in Convert.ToSingle here.
		if (fromValue is Color) return Lerp((Color)fromValue, (Color)toValue, e);
		float f = Convert.ToSingle(fromValue);
		return f + (Convert.ToSingle(toValue) - f) * e;
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float e)
	{
		return new Vector3(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e, a.z + (b.z - a.z) * e);
	}

	static Color Lerp(Color a, Color b, float e)
	{
		return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
	}

	// Sends method key names to key+"target" (default: the tweened object) with param (if any).
	void Callback(string key, object param)
	{
		object method = Arg(key);
		if (method == null)
		{
			return;
		}
		GameObject target = Arg(key + "target") as GameObject;
		if ((object)target == null)
		{
			target = gameObject;
		}
		if (target == null)
		{
			return;
		}
		if (param == null)
		{
			target.SendMessage(method.ToString(), SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			target.SendMessage(method.ToString(), param, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Eased progress for t in 0..1 (Back and Elastic overshoot).
	static float Ease(EaseType type, float t)
	{
		if (type == EaseType.linear)
		{
			return t;
		}
		string name = type.ToString();
		if (name.StartsWith("easeInOut"))
		{
			string shape = name.Substring(9);
			return t < 0.5f ? In(shape, 2f * t) / 2f : 1f - In(shape, 2f - 2f * t) / 2f;
		}
		if (name.StartsWith("easeIn"))
		{
			return In(name.Substring(6), t);
		}
		return 1f - In(name.Substring(7), 1f - t);
	}

	static float In(string shape, float t)
	{
		switch (shape)
		{
		case "Quad": return t * t;
		case "Quart": return t * t * t * t;
		case "Quint": return t * t * t * t * t;
		case "Sine": return 1f - (float)Math.Cos(t * Math.PI / 2);
		case "Expo": return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
		case "Circ": return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
		case "Back": return t * t * (2.70158f * t - 1.70158f);
		case "Elastic":
			if (t <= 0f) return 0f;
			if (t >= 1f) return 1f;
			return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3));
		}
		return t;
	}
}
