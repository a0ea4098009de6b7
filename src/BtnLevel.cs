/*
 * Sets up one level button in a level menu. It finds its text, number frame and lock children, and
 * locks levels above State.solvedCurrId. It then lays out either a preview image with a small
 * corner number or a large centered number. A click on an unlocked button stores the level id and
 * loads the game scene.
 */
using QuameTec;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BtnLevel : MonoBehaviour {
	public int id;
	public string imagesGroupName;
	private Text tx;
	private Image numberFrame;
	private Image img;
	private Image _lock;
	private Vector2 advPos = new Vector2(-230f, 0f);
	private Vector2 textPos = new Vector2(-230f, 0f);
	private string levelName;
	private Texture2D txr;
	private Sprite spr;

	private void Start() {
		img = GetComponent<Image>();

        foreach(Transform child in transform) {
            switch(child.name) {
                case "text":
                    tx = child.GetComponent<Text>();
                    break;
                case "numberFrame":
                    numberFrame = child.GetComponent<Image>();
                    break;
                case "lock":
                    _lock = child.GetComponent<Image>();
                    break;
            }
        }

        // Level ids up to and including solvedCurrId are playable; OnClick ignores clicks while
        // the lock image is enabled.
        if(id > State.solvedCurrId) {
        	_lock.enabled = true;
        } else {
            _lock.enabled = false;
        }

        // The frame sits at advPos × 0.9 = (-207, 0); even ids mirror it to (207, 0) and flip its
        // scale so the frame faces the other way.
        numberFrame.transform.localPosition = advPos * 0.9f;
        if(id%2 == 0) {
            numberFrame.transform.localPosition *= -1;
            numberFrame.transform.localScale *= -1;
        }

		levelName = A.GetStringLevel(id);

		if(State.HasKey(imagesGroupName + id)) {
			SetImage();
			tx.fontSize = 35;
			textPos = advPos;
			textPos.y -= 2f;
			if(id%2 == 0) {
				textPos.x *= -1;
			}
			tx.transform.localPosition = textPos;
			numberFrame.enabled = true;
		} else {
			tx.fontSize = 50;
			tx.color = Color.white;
			textPos = Vector2.zero;
			textPos.y -= 2f;
			tx.transform.localPosition = textPos;
			numberFrame.enabled = false;
		}

		tx.text = id.ToString();
		GetComponent<Button>().onClick.AddListener(OnClick);
	}

	private void OnClick() {
		if(_lock.enabled) return;
		A.isRandomForm = false;
		A.imageId = id;
		if(id >= 20) {
		    Transition.GoToSceneWithAd("GameScene");
		    return;
		}
		Transition.GoToScene("GameScene");
	}

	private void SetImage() {
		if(A.imagesGroupName == "Main") {
			spr = A.menuMainSprites[id];
		} else {
			txr = Resources.Load<Texture2D>("previews/" + imagesGroupName + "/" + levelName);
			// The loaded texture becomes a full-size sprite with a centered pivot and 100 pixels
			// per unit.
			spr = Sprite.Create(txr, new Rect(0f, 0f, txr.width, txr.height), new Vector2(0.5f, 0.5f), 100f);
		}
		img.overrideSprite = spr;
	}
}
