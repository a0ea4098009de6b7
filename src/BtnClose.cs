/*
 * Hides the completion stats layer on click; the button sound plays on pointer down, before the
 * click fires.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BtnClose : EventTrigger
{
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() => { Complete.completeStatsLayer.StartHide(); });
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        Audio.PlayButton();
    }
}
