/*
 * Runs the splash screen. On first launch it shows a consent panel whose enter button saves a key
 * and leaves the splash; later launches move on after a click or after two seconds. Setup that
 * needs other scene objects waits briefly in LateStart, and OnNext is the single exit point for
 * the button, the click and the timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Begin : MonoBehaviour
{
	private const string IS_FIRST_LOGING_GAME = "this_is_new_user_0";

	private Button btn;
	private AlphaGroup contSplash;

	public Button enterGameBtn;
	public Button exitGameBtn;
	public GameObject userGo;
	public Button openProtoBtn;
	private Button closeProtoBtn;
	private GameObject protoGo;
	private bool showLogin;
	private System.Action timeOut;
	// Use this for initialization
	void Start()
	{

		// The key's presence records that enter was pressed once; without it the panel stays up.
		showLogin = !State.HasKey(IS_FIRST_LOGING_GAME);
		userGo.SetActive(showLogin);
		// The short delay lets other objects (such as "contSplash", "polylines" and "almetor")
		// exist before they are looked up.
		StartCoroutine(LateStart(0.02f));


		if (showLogin)
		{
			enterGameBtn.onClick.AddListener(() =>
			{
				// With the key saved, OnNext goes on to the next scene; it also cancels the timer and
				// the splash's own click, so neither starts a second transition.
				State.SaveStr(IS_FIRST_LOGING_GAME, "true");
				OnNext();
			});
			exitGameBtn.onClick.AddListener(() => {
				Application.Quit();
			});

			openProtoBtn.onClick.AddListener(() => {

				if (protoGo != null)
				{
					protoGo.SetActive(true);
				}
				else
				{
					GameObject prefab = Resources.Load("prefabs/protoView") as GameObject;
					// The panel is created only once, under this object's parent, and after that
					// it is only hidden and shown again.
					protoGo = Instantiate(prefab);
					protoGo.transform.parent = transform.parent;
					protoGo.transform.localPosition = Vector3.zero;
					protoGo.transform.localRotation = Quaternion.identity;
					protoGo.SetActive(true);

					closeProtoBtn = protoGo.transform.Find("closeProtoBtn").GetComponent<Button>();
					closeProtoBtn.onClick.AddListener(() =>
					{
						protoGo.SetActive(false);
					});
				}


			});
		}

	}

	IEnumerator LateStart(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		btn = GetComponent<Button>();
		contSplash = new AlphaGroup("contSplash");
		btn.onClick.AddListener(OnNext);
		if (A.aspectRatio >= 0.6f)
		{
			GameObject polylines = GameObject.Find("polylines");
			GameObject almetor = GameObject.Find("almetor");
			polylines.transform.localScale = new Vector3(0.7f, 0.7f, 1);
			almetor.transform.localScale = new Vector3(0.8f, 0.8f, 1);
			Vector3 vAlmetor = almetor.transform.localPosition;
			vAlmetor.y -= 90;
			almetor.transform.localPosition = vAlmetor;
		}
		// On first launch this timer still fires after 2 seconds. OnNext then finds no key and
		// does nothing, but it has also unhooked the splash click, which leaves the enter button
		// as the only way on.
		timeOut = E.SetTimeout(OnNext, 2);
	}

	private void OnNext()
	{
		btn.onClick.RemoveListener(OnNext);
		E.ClearTimeout(timeOut);

		if (State.HasKey(IS_FIRST_LOGING_GAME))
		{
			contSplash.StartHide();
			GoToScene();
		}
	}

	private void GoToScene()
	{
		if (State.isFirst == "true")
		{
			Transition.GoToScene("StartingGameScene");
		}
		else
		{
			Transition.GoToScene("Menu");
		}

		GameSDKAd.Instance.InitGameSdk();
	}
}
