/*
 * Home button whose target depends on the active scene. In Menu it opens an exit confirmation; in
 * GameScene for any image group other than "Main" it goes to SubMenu; everywhere else it goes to
 * Menu. Home is static and uses the shared exitCont, so LateStart must have built it first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class BtnHome : EventTrigger
{
    static AlphaGroup exitCont;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(Home);

        StartCoroutine(LateStart(0.02f));
    }

    IEnumerator LateStart(float waitTime)
    {
        // All setup here runs before the yield, on the coroutine's first step; the wait afterwards
        // only ends the coroutine.
        exitCont = new AlphaGroup("ExitCont");

        GameObject.Find("exit_yes").GetComponent<Button>().onClick.AddListener(ExitGame);
        GameObject.Find("exit_no").GetComponent<Button>().onClick.AddListener(ReturnToGame);

        exitCont.SetActive(false);

        yield return new WaitForSeconds(waitTime);
    }

    void ExitGame()
    {
        Application.Quit();
    }

    void ReturnToGame()
    {
        exitCont.StartHide();
    }


    public static void Home()
    {
        // The lists are cleared before the branch, so they are cleared even when only the exit
        // dialog opens.
        E.ClearLists();

        string sceneName = SceneManager.GetActiveScene().name;

        if (sceneName == "Menu")
            exitCont.StartShow();

        else if (sceneName == "GameScene" && A.imagesGroupName != "Main")
            Transition.GoToScene("SubMenu");

        else
            Transition.GoToScene("Menu");
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        Audio.PlayButton();
    }
}
