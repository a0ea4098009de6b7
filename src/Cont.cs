/*
 * Holds one layer of the puzzle: its GameObject, lines, particle system and pivot. StartShow
 * raises line and particle alpha from minAlpha by ×1.1 per call. StartHide lowers it from 1 by
 * ×0.95 until minAlpha, so a hidden layer stays faintly visible. StartShow also cancels any
 * running hide.
 */
using System.Collections.Generic;
using QuameTec;
using UnityEngine;

public class Cont {
    public GameObject go;
    public Transform tf;
    public ParticleSys ps;
    public Vector3 pivot = new Vector3(0f, 0f, 0f);
    public bool isFinishRot;

    private float linesUpAlpha, psUpAlpha, linesDownAlpha;
    private readonly float minAlpha = 0.35f;
    private float psDownAlpha = 1f, alphaSpeed = 0.95f;
    public Vector2 angleCorrection;

    public List<Line> linesList = new List<Line>();
    public List<Vector3> particlesPosList = new List<Vector3>();

    public Vector2 borderMax = Vector2.zero, borderMin = Vector2.zero;

    public Cont(string _name, GameObject _parent) {
        go = new GameObject(_name);
        tf = go.transform;
        tf.parent = _parent.transform;
    }

    /// <summary>
    /// angleCorrection holds, in radians, the angles of the pivot's x and y offsets over its
    /// distance to A.camTf. Example: pivot (0, 3, 0) and camera at (0, 0, -10) give a distance of
    /// 10.44 and y = asin(0.287) ≈ 0.29.
    /// </summary>
    public void SetPivot(Vector2 _pivot) {
        tf.position = pivot = _pivot;
        angleCorrection.y = Mathf.Asin(pivot.y / Vector3.Distance(pivot, A.camTf.position));
        angleCorrection.x = Mathf.Asin(pivot.x / Vector3.Distance(pivot, A.camTf.position));
    }

    public void StartShow() {
        linesUpAlpha = psUpAlpha = minAlpha;
        E.RemoveUpdate(DownLinesAlpha);
        E.RemoveUpdate(DownPsAlpha);
        E.AddUpdate(UpLinesAlpha);
        E.AddUpdate(UpPsAlpha);
    }

    private void UpLinesAlpha() {
        // From 0.35 the last applied value is 0.35 × 1.1^11 ≈ 0.999; the next call removes the
        // callback without setting exactly 1.
        if(linesUpAlpha < 1f) {
            for(int i = 0;i < linesList.Count;i++) {
                linesList[i].SetAlpha(linesUpAlpha);
            }
        } else {
            E.RemoveUpdate(UpLinesAlpha);
        }
        linesUpAlpha *= 1.1f;
    }

    private void UpPsAlpha() {
        if(psUpAlpha < 1f) {
            ps.SetAlpha(psUpAlpha);
        } else {
            E.RemoveUpdate(UpPsAlpha);
        }
        psUpAlpha *= 1.1f;
    }

    public void StartHide() {
        linesDownAlpha = psDownAlpha = 1f;
        E.AddUpdate(DownLinesAlpha);
        E.AddUpdate(DownPsAlpha);
    }

    private void DownLinesAlpha() {
        if(linesDownAlpha > minAlpha) {
            for(int i = 0;i < linesList.Count;i++) {
                linesList[i].SetAlpha(linesDownAlpha);
            }
        } else {
            E.RemoveUpdate(DownLinesAlpha);
        }
        linesDownAlpha *= alphaSpeed;
    }

    private void DownPsAlpha() {
        if(psDownAlpha > minAlpha) {
            ps.SetAlpha(psDownAlpha);
        } else {
            E.RemoveUpdate(DownPsAlpha);
        }
        psDownAlpha *= alphaSpeed;
    }
}
