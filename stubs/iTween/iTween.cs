// Stand-in for iTween, the Unity tweening library (not on any registry): linear tweens on the stand-in
// clock that land exactly on their target and send their callbacks as messages. Keys are read without
// regard to case; a new tween of one kind on an object replaces the running one of that kind.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	static List<iTween> running = new List<iTween> ();

	string kind;
	Hashtable args;
	float elapsed;
	bool begun;
	Vector3 from, to;

	public static Hashtable Hash (params object[] args)
	{
		Hashtable table = new Hashtable ();
		for (int i = 0; i + 1 < args.Length; i += 2) table [args [i]] = args [i + 1];
		return table;
	}

	public static void MoveTo (GameObject target, Hashtable args) { Launch (target, "move", args); }
	public static void ScaleTo (GameObject target, Hashtable args) { Launch (target, "scale", args); }
	public static void ValueTo (GameObject target, Hashtable args) { Launch (target, "value", args); }
	public static void ShakeScale (GameObject target, Hashtable args) { Launch (target, "shake", args); }
	public static void FadeTo (GameObject target, float alpha, float time) { Launch (target, "fade", Hash ("alpha", alpha, "time", time)); }

	public static void StopByName (string name)
	{
		foreach (iTween tween in running.ToArray ()) if (name.Equals (tween.args ["name"])) tween.Stop ();
	}

	static void Launch (GameObject target, string kind, Hashtable args)
	{
		// Tweens of destroyed objects never finish, so they are dropped here.
		running.RemoveAll (t => !t);
		foreach (iTween old in running.ToArray ()) if (old.gameObject == target && old.kind == kind) old.Stop ();
		iTween tween = target.AddComponent<iTween> ();
		tween.kind = kind;
		tween.args = new Hashtable (args, StringComparer.OrdinalIgnoreCase);
		running.Add (tween);
	}

	float Number (string key, float otherwise) { return args.Contains (key) ? Convert.ToSingle (args [key]) : otherwise; }
	bool isLocal { get { return true.Equals (args ["islocal"]); } }

	void Stop ()
	{
		running.Remove (this);
		Destroy (this);
	}

	void Update ()
	{
		elapsed += Time.deltaTime;
		float delay = Number ("delay", 0), time = Number ("time", 1);
		if (elapsed < delay) return;
		if (!begun) Begin ();
		float t = elapsed - delay + 0.0001f >= time ? 1 : (elapsed - delay) / time;
		Vector3 now = from + (to - from) * t;
		if (kind == "move" && isLocal) transform.localPosition = now;
		if (kind == "move" && !isLocal) transform.position = now;
		if (kind == "scale") transform.localScale = now;
		if (kind == "shake") transform.localScale = from + to * ((1 - t) * (float)Math.Sin (elapsed * 60));
		if (kind == "value") Send ("onupdate", now.x);
		if (kind == "fade") {
			Color c = gameObject.renderer.material.color;
			c.a = now.x;
			gameObject.renderer.material.color = c;
		}
		if (t < 1) return;
		Stop ();
		Send ("oncomplete", args ["oncompleteparams"]);
	}

	// The start values are taken when the delay is over; only the axes given change.
	void Begin ()
	{
		begun = true;
		if (kind == "move") from = isLocal ? transform.localPosition : transform.position;
		if (kind == "scale" || kind == "shake") from = transform.localScale;
		if (kind == "value") from.x = Number ("from", 0);
		if (kind == "fade") from.x = gameObject.renderer.material.color.a;
		to = kind == "shake" ? new Vector3 () : from;
		to.x = Number (kind == "value" ? "to" : kind == "fade" ? "alpha" : "x", to.x);
		to.y = Number ("y", to.y);
		to.z = Number ("z", to.z);
	}

	void Send (string callback, object value)
	{
		GameObject target = args [callback + "target"] as GameObject ?? gameObject;
		if (args [callback] != null) target.SendMessage (args [callback].ToString (), value);
	}
}
