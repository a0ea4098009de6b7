/*
 * Wires the complete-screen buttons: reload sets A.isReload, which halves random-form points in
 * Complete, then calls A.SetPuzzle(0); next calls A.SetPuzzle(1).
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using QuameTec;

public class BtnsComplete : MonoBehaviour {
	private void Start() {
		GameObject.Find("btnReload").GetComponent<Button>().onClick.AddListener(delegate {
			A.isReload = true;
			A.SetPuzzle(0);
		});
		GameObject.Find("btnNextLevel").GetComponent<Button>().onClick.AddListener(delegate {
			A.SetPuzzle(1);
		});
	}
}
