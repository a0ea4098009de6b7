/*
 * Toggles the saved music flag between 1 and 0 on click, stores it, plays the click sound, then
 * has Audio start or stop the music to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnAudio : MonoBehaviour
{
    public static GameObject disable;

    private void Awake()
    {
        // GameObject.Find only finds active objects, so the lookup has to run before the object is
        // hidden here.
        disable = GameObject.Find("btnSoundDisable");
        disable.SetActive(false);

        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        if (State.isMusicEnabling == 1) { State.isMusicEnabling = 0; }
        else { State.isMusicEnabling = 1; }

        State.SaveInt("isMusicEnabling", State.isMusicEnabling);
        Audio.PlayButton();

        Audio.SetMusicPlaying();
    }

}
