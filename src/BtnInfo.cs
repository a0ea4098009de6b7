/*
 * Fades the info layer in when this button is clicked and out from its close button. The layer
 * starts hidden, and pressing the pointer plays the click sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BtnInfo : EventTrigger
{
    public static AlphaGroup cont;

    void Awake()
    {
        cont = new AlphaGroup("infoLayer");

        GetComponent<Button>().onClick.AddListener(cont.StartShow);
        GameObject.Find("btnCloseInfo").GetComponent<Button>().onClick.AddListener(() => { cont.StartHide(); });

        cont.SetActive(false);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        Audio.PlayButton();
    }
}
