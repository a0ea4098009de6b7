/*
 * Sets up the game scene's help buttons: an image preview, a rotation hint, and a "rot360"
 * indicator. LateStart waits briefly, then finds the three layers, offsets them for the screen
 * aspect, and hides them. SetStartHelpBtns is exposed through a static delegate. It resets the
 * per-level counters and shows rot360, and after three seconds swaps it for the help buttons. Each
 * help can be used once for free; later uses go through a rewarded ad. High image ids, or random
 * forms for the rotation help, also pass through A.CheckPurchasing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using YsoCorp.GameUtils;

public class BtnHelp : MonoBehaviour
{
    Button btn1;
    Button btn2;

    AlphaGroup rot360;
    AlphaGroup preview;
    AlphaGroup help1;
    AlphaGroup help2;

    Image previewImg;

    int help1Amount = 2;
    int help2Amount = 2;

    static Vector3 help2Pos;

    void Start()
    {
        // Runs the lookups 0.01 s later rather than in this frame.
        StartCoroutine(LateStart(0.01f));

        _SetStartHelpBtns = SetStartHelpBtns;
    }

    private System.Action timeout;

    public static System.Action _SetStartHelpBtns;



    IEnumerator LateStart(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        previewImg = GameObject.Find("previewImg").GetComponent<Image>();
        preview = new AlphaGroup("preview");
        preview.go.GetComponent<Button>().onClick.AddListener(() => 
        {
            preview.StartHide();
        });
        preview.SetActive(false);

        help1 = new AlphaGroup("btnHelp1");
        rot360 = new AlphaGroup("rot360");
        help2 = new AlphaGroup("btnHelp2");

        btn1 = help1.go.GetComponent<Button>();
        btn2 = help2.go.GetComponent<Button>();

        // Aspect ratios above 0.6 shift all three buttons up by 50 units; narrower screens use the
        // shared top-menu offset instead.
        if (A.aspectRatio > 0.6f)
        {
            Vector3 offset = new Vector3(0, 50, 0);
            help1.go.transform.localPosition += offset;
            rot360.go.transform.localPosition += offset;
            help2.go.transform.localPosition += offset;
        }
        else
        {
            help1.go.transform.localPosition += A.topMenuPos;
            rot360.go.transform.localPosition += A.topMenuPos;
            help2.go.transform.localPosition += A.topMenuPos;
        }

        // Stored after the offset so later levels can restore help2 to this adjusted spot.
        help2Pos = help2.go.transform.localPosition;

        help1.SetActive(false);
        rot360.SetActive(false);
        help2.SetActive(false);
    }

    public void SetStartHelpBtns()
    {
        // Random forms never show the preview help, so help2 moves into rot360's place instead.
        if(A.isRandomForm)
            help2.go.transform.localPosition = rot360.go.transform.localPosition;
        else
            help2.go.transform.localPosition = help2Pos;

        help1Amount = help2Amount = 2;

        help1.SetActive(false);
        help2.SetActive(false);

        rot360.SetActive(true);


        // Listeners are dropped here and re-added only when the timeout fires, so the buttons are
        // inert during the three seconds and repeated calls do not stack handlers.
        btn1.onClick.RemoveListener(StartPreviewHelp);
        btn2.onClick.RemoveListener(StartRotateHelp);

        // Cancels any pending timeout from an earlier call so only the latest one swaps the
        // buttons.
        E.ClearTimeout(timeout);
        timeout = E.SetTimeout(() => 
        {
            if(!A.isRandomForm)
            {
                help1.StartShow();
                btn1.onClick.AddListener(StartPreviewHelp);
            }


            help2.StartShow();
            btn2.onClick.AddListener(StartRotateHelp);

            rot360.StartHide();
        }, 3);
    }

    private void StartPreviewHelp()
    {
        // Counter starts at 2: the first press leaves 1 and runs directly; the second leaves 0,
        // which is below 1, so it and every later press need the rewarded ad.
        help1Amount--;

        if (help1Amount < 1)
        {
            GameSDKAd.Instance.LoadOrShowRewardAd(_OnStartPreviewHelp);
        }
        else
            _OnStartPreviewHelp();
    }

    private void _OnStartPreviewHelp()
    {
        // Image ids above 10 go through A.CheckPurchasing before the preview is shown.
        if(A.imageId > 10)
            A.CheckPurchasing(AfterPreviewAd);
        else
            AfterPreviewAd();
    }

    private void StartRotateHelp()
    {
        help2Amount--;

        if (help2Amount < 1)
        {
            GameSDKAd.Instance.LoadOrShowRewardAd(_OnStartRotateHelp);
        }
        else
            _OnStartRotateHelp();
    }

    private void _OnStartRotateHelp()
    {
        if (A.imageId > 10 || A.isRandomForm)
            A.CheckPurchasing(Control.StartRotateHelp);
        else
            Control.StartRotateHelp();
    }

    private void AfterPreviewAd()
    {
        Audio.PlaySound(Audio.startId);

        Sprite sprite;

        // The "Main" group uses the preloaded menu sprites; other groups load a preview texture by
        // group and level path and wrap the whole texture in a sprite.
        if (A.imagesGroupName == "Main")
            sprite = A.menuMainSprites[A.imageId];
        else
        {
            Texture2D tx =
                Resources.Load<Texture2D>("previews/" + A.imagesGroupName + "/" + A.GetStringLevel(A.imageId));

            sprite = Sprite.Create(tx, new Rect(0.0f, 0.0f, tx.width, tx.height), new Vector2(0.5f, 0.5f), 100);
        }

        previewImg.overrideSprite = sprite;
        preview.StartShow();
    }
}
