// Stand-in for iTween (tweening library): Hash, CanvasTo and PunchScale, played over the player loop's frames.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	bool punch, started;
	float delay, time, elapsed, fromAlpha, toAlpha;
	Vector3 amount, baseScale;
	CanvasGroup group;

	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	// Takes the target's CanvasGroup alpha to "alpha" in "time" seconds, after "delay" seconds.
	public static void CanvasTo(GameObject target, Hashtable args)
	{
		iTween tween = Add(target, false);
		tween.group = target.GetComponent<CanvasGroup>();
		tween.toAlpha = Get(args, "alpha", 1f);
		tween.time = Get(args, "time", 1f);
		tween.delay = Get(args, "delay", 0f);
	}

	// Shakes the scale by amount, fading out over time, and ends at the scale it started from.
	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		iTween tween = Add(target, true);
		tween.amount = amount;
		tween.time = time;
	}

	// A new tween of a kind replaces the one still running on the target, as in iTween.
	static iTween Add(GameObject target, bool punch)
	{
		foreach (iTween old in target.GetComponents<iTween>())
		{
			if (old.punch != punch) continue;
			if (punch && old.started) target.transform.localScale = old.baseScale;
			old.enabled = false;
			Destroy(old);
		}
		iTween tween = target.AddComponent<iTween>();
		tween.punch = punch;
		return tween;
	}

	static float Get(Hashtable args, string key, float fallback) => args != null && args[key] != null ? Convert.ToSingle(args[key]) : fallback;

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!started)
		{
			started = true;
			baseScale = transform.localScale;
			if (group != null) fromAlpha = group.alpha;
		}
		float p = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
		if (punch) transform.localScale = baseScale + amount * (Mathf.Sin(p * Mathf.PI * 4f) * (1f - p));
		else if (group != null) group.alpha = Mathf.Lerp(fromAlpha, toAlpha, p);
		if (p >= 1f)
		{
			enabled = false;
			Destroy(this);
		}
	}
}
