/*
 * Fades a named UI object in and out by driving the alpha of a CanvasGroup that the constructor
 * adds to it. StartShow and StartHide read the current alpha, cancel whichever fade callback is
 * running and register UpAlpha or DownAlpha, which step the alpha by speed on each call until it
 * reaches alphaBorder or zero; a finished hide also deactivates the object.
 */
using QuameTec;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AlphaGroup {    
    /// <summary>
    /// Alpha change per call; a full fade from 0 to 1 takes 13 calls (0.08 × 13 = 1.04, clamped to
    /// 1).
    /// </summary>
    private const float speed = 0.08f;
    public GameObject go;
    private CanvasGroup cg;
    public bool inProcess;
    public Image img;
    public float alphaBorder = 1f;
    private Color color = Color.white;

    public AlphaGroup(string name)
    {
        go = GameObject.Find(name);
        cg = go.AddComponent<CanvasGroup>();
    }

    public void FindImg() {
        img = go.GetComponent<Image>();
    }

    public void SetActive(bool _isActive) {
        go.SetActive(_isActive);
        if(_isActive) color.a = alphaBorder;
        else color.a = 0f;
        cg.alpha = color.a;
    }

    public void StartShow() {
        go.SetActive(true);
        // Resuming from the CanvasGroup's alpha lets a show interrupt a half-done hide without a
        // jump.
        color.a = cg.alpha;

        if(inProcess) {
            E.RemoveUpdate(UpAlpha);
            E.RemoveUpdate(DownAlpha);
        }
        E.AddUpdate(UpAlpha);
        inProcess = true;
    }

    private void UpAlpha() {
        color.a += speed;
        if(color.a >= alphaBorder) {
            E.RemoveUpdate(UpAlpha);
            inProcess = false;
            cg.alpha = color.a = alphaBorder;
        }
        cg.alpha = color.a;
    }

    public void StartHide() {
        color.a = cg.alpha;
        if(inProcess) {
            E.RemoveUpdate(UpAlpha);
            E.RemoveUpdate(DownAlpha);
        }
        E.AddUpdate(DownAlpha);
        inProcess = true;
    }

    private void DownAlpha() {
        color.a -= speed;
        if(color.a <= 0f) {
            E.RemoveUpdate(DownAlpha);
            inProcess = false;
            cg.alpha = color.a = 0f;
            go.SetActive(false);
        }
        cg.alpha = color.a;
    }
}
