/*
 * In Start, wraps the "topBtnsLayer" object in an AlphaGroup, assigns the static SetBgAlpha
 * delegate that toggles its background image, and shifts it by A.topMenuPos.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TopBtnsLayer : EventTrigger
{
    public static AlphaGroup topBtnsLayer;
    public static Vector3 basePos;
    public static Transform tf;

    public delegate void dAct (bool _isAlpha);

    public static dAct SetBgAlpha;
    void _SetBgAlpha (bool _isAlpha)
    {
        topBtnsLayer.img.enabled = _isAlpha;
    }
    void Start ()
    {
        topBtnsLayer = new AlphaGroup ("topBtnsLayer");
        topBtnsLayer.FindImg ();
        SetBgAlpha = new dAct (_SetBgAlpha);
        transform.localPosition += A.topMenuPos;
    }
}
