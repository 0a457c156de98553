// Stand-in for the Curvy splines plug-in: only what the game's scripts call. A spline is the
// polyline through its child transforms in order; TF (0..1) is the fraction of its length.
// A SplineWalker moves its object along a spline at Speed world units per second.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum CurvyClamping { Clamp, Loop }

public abstract class CurvySplineBase : MonoBehaviour {
    public abstract float Length { get; }
    /// <summary>The world position at tf (0 start, 1 end).</summary>
    public abstract Vector3 Interpolate(float tf);
    /// <summary>The unit direction of the spline at tf.</summary>
    public abstract Vector3 GetTangent(float tf);
    /// <summary>The tf of a distance along the spline from its start.</summary>
    public float DistanceToTF(float distance) { float l = Length; return l > 0f ? Mathf.Clamp01(distance / l) : 0f; }
    internal float TFToDistance(float tf) { return Mathf.Clamp01(tf) * Length; }
}

public class CurvySpline : CurvySplineBase {
    List<Vector3> Points() {
        var points = new List<Vector3>();
        foreach (Transform child in transform) points.Add(child.position);
        if (points.Count == 0) points.Add(transform.position);
        return points;
    }

    public override float Length {
        get {
            List<Vector3> p = Points();
            float length = 0f;
            for (int i = 1; i < p.Count; i++) length += Vector3.Distance(p[i - 1], p[i]);
            return length;
        }
    }

    /// <summary>Finds the segment (from point i-1 to i) holding tf and the fraction along it.</summary>
    void Locate(float tf, out List<Vector3> p, out int i, out float t) {
        p = Points();
        float left = TFToDistance(tf);
        for (i = 1; i < p.Count; i++) {
            float d = Vector3.Distance(p[i - 1], p[i]);
            if (left <= d || i == p.Count - 1) { t = d > 0f ? Mathf.Clamp01(left / d) : 1f; return; }
            left -= d;
        }
        i = p.Count - 1; t = 1f;
    }

    public override Vector3 Interpolate(float tf) {
        Locate(tf, out List<Vector3> p, out int i, out float t);
        return i == 0 ? p[0] : p[i - 1] + (p[i] - p[i - 1]) * t;
    }

    public override Vector3 GetTangent(float tf) {
        Locate(tf, out List<Vector3> p, out int i, out float t);
        return i == 0 ? Vector3.forward : (p[i] - p[i - 1]).normalized;
    }
}

public class SplineWalker : MonoBehaviour {
    public CurvySplineBase Spline;
    /// <summary>World units per second along the spline; negative walks back.</summary>
    public float Speed;
    public float TF;
    /// <summary>Turns the object to face along the spline.</summary>
    public bool SetOrientation = true;
    public CurvyClamping Clamping = CurvyClamping.Clamp;
    [NonSerialized] bool walking;

    /// <summary>True from Init until a clamped walk reaches the end.</summary>
    public bool isWalking { get { return walking; } }

    void Start() {
        if (!walking && Spline) StartCoroutine(Init());
    }

    /// <summary>Puts the object at the start of the spline and starts walking (started by name).</summary>
    IEnumerator Init() {
        walking = Spline;
        if (walking) {
            TF = Speed < 0f ? 1f : 0f;
            Place();
        }
        yield break;
    }

    void Update() {
        if (!walking) return;
        if (!Spline) { walking = false; return; }
        float length = Spline.Length;
        float d = Spline.TFToDistance(TF) + Speed * Time.deltaTime;
        if (Clamping == CurvyClamping.Loop) d = length > 0f ? Mathf.Repeat(d, length) : 0f;
        else if ((Speed > 0f && d >= length) || (Speed < 0f && d <= 0f)) { d = Mathf.Clamp(d, 0f, length); walking = false; }
        TF = Spline.DistanceToTF(d);
        Place();
    }

    void Place() {
        transform.position = Spline.Interpolate(TF);
        if (SetOrientation) {
            Vector3 tangent = Spline.GetTangent(TF) * (Speed < 0f ? -1f : 1f);
            if (tangent.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(tangent);
        }
    }
}
