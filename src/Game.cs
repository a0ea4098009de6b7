/*
 * Builds the puzzle scene. Start places the camera and derives its field of view from the aspect
 * ratio, creates the UI helpers, stores _SetPuzzle and _CreatePuzzle in A's delegate fields, and
 * then starts a short delayed coroutine that builds the first puzzle. _SetPuzzle moves A.imageId
 * by a step and then goes through a scene transition, with or without an ad, that calls
 * _CreatePuzzle. _CreatePuzzle clears gameScene, makes the containers, resets the buttons and
 * stars, and either restores the current lines on a reload or creates lines for the image id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class Game : MonoBehaviour
{
    Spots spots;
    Plexus plexus;
    Text levelName;
    GameObject gameScene;

    void Start ()
    {
        gameScene = GameObject.Find ("gameScene");

        // Random forms use a farther camera at z = -36 instead of -22, and narrow screens below an
        // aspect of 0.6 get a smaller base angle.
        if (A.isRandomForm)
        {
            A.camTf.position = new Vector3 (0, 0, -36);
            if (A.aspectRatio < 0.6F)
            {
                A.cam.fieldOfView = CalcFOV (18, A.aspectRatio, 2);
            }
            else
            {
                A.cam.fieldOfView = CalcFOV (26, A.aspectRatio, 2);
            }
        }
        else
        {
            A.camTf.position = new Vector3 (0, 0, -22);
            if (A.isVertical)
            {
                if (A.aspectRatio < 0.6F)
                {
                    A.cam.fieldOfView = CalcFOV (29, A.aspectRatio, 2);
                }
                else
                {
                    A.cam.fieldOfView = CalcFOV (40, A.aspectRatio, 2);
                }
            }
            else
            {
                // In landscape the angle is divided by 4 instead of 2, the top button layer is
                // moved, and the bottom canvas is switched to world space.
                A.cam.fieldOfView = CalcFOV (140, A.aspectRatio, 4);
                TopBtnsLayer.topBtnsLayer.go.GetComponent<RectTransform>().SetPositionAndRotation (new Vector3 (0, 10, 0), Quaternion.identity);
                GameObject.Find ("bottomGUILayer").GetComponent<Canvas> ().renderMode = RenderMode.WorldSpace;
            }
        }
        A.cam.nearClipPlane = 7;
        A.bottomControlBtns = new AlphaGroup ("bottomControlBtns");
        BtnChangeCont.SetInvisible ();

        A.control = new Control ();
        spots = new Spots ();
        plexus = new Plexus ();

        A.SetPuzzle = _SetPuzzle;
        A.CreatePuzzle = _CreatePuzzle;

        A.UIstars = new Stars ();
        A.complete = new Complete ();
        A.goLevelName = GameObject.Find ("levelText");
        levelName = A.goLevelName.GetComponent <Text> ();

        StartCoroutine (LateStart (0.05F));
    }

    /// <summary>
    /// Converts a horizontal angle into Unity's vertical fieldOfView: 2·atan(tan(h/div)/aspect).
    /// For example, CalcFOV(40, 0.75, 2) gives tan 20° = 0.364, divided by 0.75 that is 0.485, its
    /// atan is 25.9°, and doubled the result is about 51.8°.
    /// </summary>
    float CalcFOV (float hFOVdeg, float aspectRatio, int div)
    {
        float hFOVrad = hFOVdeg * Mathf.Deg2Rad;
        return 2F * Mathf.Atan (Mathf.Tan (hFOVrad / div) / aspectRatio) * Mathf.Rad2Deg;
    }

    IEnumerator LateStart (float waitTime)
    {
        yield return new WaitForSeconds (waitTime);

        // SetBgAlpha is assigned only in TopBtnsLayer.Start, so it must have run before this call.
        TopBtnsLayer.SetBgAlpha (false);

        // Clearing the flag makes the first puzzle take the Form.CreateLines path instead of the
        // restore path.
        A.isReload = false;
        _CreatePuzzle ();
    }

    void _SetPuzzle (int _step)
    {
        A.imageId += _step;
        // An ad is shown only when nothing is purchased, the image id is above 10 or the form is
        // random, and seanceId is a multiple of adsStep. With adsStep 3, that happens on seances
        // 3, 6, and so on.
        if (State.isPurchased == 0)
        {
            if (A.imageId > 10 || A.isRandomForm)
            {
                if ((A.seanceId % A.adsStep) == 0)
                {
                    Transition.GoToSceneWithAdLocal (_CreatePuzzle);
                    return;
                }
            }
        }
        Transition.GoToSceneLocal (_CreatePuzzle);
    }
    void _CreatePuzzle ()
    {
        // Counted on every creation, which drives the ad spacing in _SetPuzzle.
        A.seanceId++;
        Audio.PlaySound (Audio.startId);

        foreach (Transform child in gameScene.transform)
        {
            Destroy (child.gameObject);
        }

        // difficultyId + 1 containers: difficulty 0 gives one container, so the change-container
        // button is hidden further down.
        A.conts = new Cont [State.difficultyId + 1];
        for (int i = 0; i < A.conts.Length; i++)
        {
            A.conts [i] = new Cont ("cont" + i, gameScene);
        }

        BtnZrotation.Reset ();
        A.complete.SetActive (false);
        A.UIstars.SetInactive ();

        if (State.difficultyId == 0)
        {
            BtnChangeCont.SetInvisible ();
        }
        else
        {
            BtnChangeCont.SetDefault ();
        }

        A.bottomControlBtns.SetActive (true);
        spots.SetRandomProp ();
        plexus.SetRandomProp ();

        // On a reload, line i takes its two endpoints from Form.points[2i] and Form.points[2i+1],
        // and only after that are both multiplied by Form.scale.
        if (A.isReload)
        {
            for (int i = 0; i < Form.linesList.Count; i++)
            {
                Form.linesList[i].points[0] = Form.points[i * 2];
                Form.linesList[i].points[1] = Form.points[i * 2 + 1];
            }
            if (A.isRandomForm)
            {
                Generator.ResetLinesColors ();
            }
            for (int i = 0; i < Form.linesList.Count; i++)
            {
                Form.linesList[i].points[0] *= Form.scale;
                Form.linesList[i].points[1] *= Form.scale;
            }

        }
        else
        {
            Form.CreateLines (A.imageId);
        }

        levelName.text = A.imageId + "";

        Shape.Create ();
        A.control.Begin ();
        BtnHelp._SetStartHelpBtns ();
    }
}
