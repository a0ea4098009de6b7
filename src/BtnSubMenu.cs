/*
 * Clicking selects the image group named after this button's GameObject, clears random-form mode
 * and opens the SubMenu scene.
 */
using QuameTec;
using UnityEngine;
using UnityEngine.UI;

public class BtnSubMenu : MonoBehaviour {
    private void Awake() {
    	GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick() {
    	A.isRandomForm = false;
    	A.imagesGroupName = name;
    	Transition.GoToScene("SubMenu");
    	Audio.PlayButton();
    }
}
