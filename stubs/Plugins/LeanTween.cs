// Stand-in for the LeanTween plug-in: a small tween engine with only the calls the game makes
// (alpha, textAlpha, scale, moveLocal; setFrom, setEase). Tweens advance in scaled time from a hidden
// driver object, in the order they were made (a later tween on the same value wins); a tween whose
// target was destroyed is dropped.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { linear, easeInOutSine, easeOutExpo, easeOutSine }

public class LTDescr
{
    internal GameObject target;
    internal Graphic graphic;       // alpha tweens; scale and move tweens use target.transform
    internal bool isMove;
    internal Vector3 from, to;
    internal float time, passed;
    internal LeanTweenType ease;

    public LTDescr setFrom(float from) { this.from = new Vector3(from, from, from); return this; }
    public LTDescr setFrom(Vector3 from) { this.from = from; return this; }
    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }

    // false once finished or its target is gone
    internal bool Step(float dt)
    {
        if (!target) return false;
        passed += dt;
        float k = time > 0 ? Mathf.Clamp01(passed / time) : 1f;
        if (ease == LeanTweenType.easeInOutSine) k = -(Mathf.Cos(Mathf.PI * k) - 1) / 2;
        else if (ease == LeanTweenType.easeOutExpo) k = k >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * k);
        else if (ease == LeanTweenType.easeOutSine) k = Mathf.Sin(k * Mathf.PI / 2);
        Vector3 v = from + (to - from) * k;

        if (graphic != null) { Color c = graphic.color; graphic.color = new Color(c.r, c.g, c.b, v.x); }
        else if (isMove) target.transform.localPosition = v;
        else target.transform.localScale = v;
        return passed < time;
    }
}

public class LeanTween
{
    static List<LTDescr> tweens = new List<LTDescr>();
    static LeanTweenDriver driver;

    public static LTDescr alpha(RectTransform rt, float to, float time) { return Alpha(rt.GetComponent<Graphic>(), to, time); }
    public static LTDescr textAlpha(RectTransform rt, float to, float time) { return Alpha(rt.GetComponent<Text>(), to, time); }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        return Add(new LTDescr { target = go, from = go.transform.localScale, to = to, time = time });
    }

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        return Add(new LTDescr { target = go, isMove = true, from = go.transform.localPosition, to = to, time = time });
    }

    // A missing Graphic leaves no target, so the tween is dropped at its first step.
    static LTDescr Alpha(Graphic g, float to, float time)
    {
        float a = g != null ? g.color.a : 0f;
        return Add(new LTDescr { target = g != null ? g.gameObject : null, graphic = g,
                                 from = new Vector3(a, a, a), to = new Vector3(to, to, to), time = time });
    }

    static LTDescr Add(LTDescr d)
    {
        if (!driver) {
            GameObject go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<LeanTweenDriver>();
        }
        tweens.Add(d);
        return d;
    }

    internal static void Step(float dt)
    {
        for (int i = 0; i < tweens.Count; i++)
            if (!tweens[i].Step(dt)) tweens.RemoveAt(i--);
    }
}

class LeanTweenDriver : MonoBehaviour
{
    void Update() { LeanTween.Step(Time.deltaTime); }
}
