/*
 * Toggles the z-rotation mode. Pressing the button sets A.isButtonZrotation, tints it and
 * registers SetDegreeRotZ with E.AddTouchStart, which re-centers the angle through
 * Control.StartTouchBtnRot; pressing it again resets the mode.
 */
using QuameTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BtnZrotation : EventTrigger {
    public static System.Action Reset, Rot;
    private Image img;
    private Vector2 rotCenter;
    private Color activeColor = new Color(0f, 0.8226187f, 1f); // 00D2FF

    private void Start() {
        img = GetComponent<Image>();
        rotCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        // Static Reset and Rot point at this instance's methods, so other code can toggle or clear
        // the mode only after Start has run.
        Reset = _Reset;
        Rot = _Rot;
    }

    public override void OnPointerDown(PointerEventData eventData) {
        _Rot();
    }

    private void _Rot() {
        if(!A.isButtonZrotation) {
            A.isButtonZrotation = true;
            Control.StartTouchBtnRot(rotCenter);
            img.color = activeColor;
            E.AddTouchStart(SetDegreeRotZ);
        } else {
           _Reset();
        }
    }

    private void _Reset() {
        A.isButtonZrotation = false;
        img.color = Color.white;
        E.RemoveTouchStart(SetDegreeRotZ);
    }

    private void SetDegreeRotZ() {
        Control.StartTouchBtnRot(rotCenter);
    }
}
