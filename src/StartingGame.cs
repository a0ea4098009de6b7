/*
 * Plays the first-run demo. Start sets up the camera, effects, completion UI and difficultyId + 1
 * puzzle containers, then builds the level's lines and shape. A chain of per-frame callbacks
 * registered with E follows: the first container spins with decaying momentum, a touch circle
 * fades in and slides right along a growing path, and the container eases back to rest before
 * Complete.Start runs. Each step removes itself and adds the next, which fixes their order. The
 * next-level button saves isFirst as "false" and goes to Menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartingGame : MonoBehaviour
{
    Color touchColor = new Color(1, 1, 1, 0);
    float degree = 4;

    Spots spots;
    Plexus plexus;

    float touchSpeed = 0.3f; 
    GameObject gameScene;
    GameObject touchCircle;
    GameObject touchPath;

    SpriteRenderer touchCircleSr;
    SpriteRenderer touchPathSR;
    Quaternion rot;
    Vector3 touchPos;
    Vector3 touchPathPos;

    Vector2 touchPathSize;

    void Start()
    {
        A.boolStartingGame = true;

        touchCircle = GameObject.Find("touchCircle");
        touchPath = GameObject.Find("touchPath");
        touchCircleSr = touchCircle.GetComponent<SpriteRenderer>();
        touchPathSR = touchPath.GetComponent<SpriteRenderer>();

        touchCircleSr.color = touchPathSR.color = touchColor;

        gameScene = GameObject.Find("gameScene");

        A.camTf.position = new Vector3(0f, 0, -22);
        A.cam.nearClipPlane = 7;
        
        // Portrait uses a horizontal angle of 29° below aspect 0.6 and 38° otherwise; landscape
        // uses 140° with divisor 4.
        if(A.isVertical)
        {
            if(A.aspectRatio < 0.6f)
                A.cam.fieldOfView = CalcFOV(29f, A.aspectRatio, 2);
            else
                A.cam.fieldOfView = CalcFOV(38, A.aspectRatio, 2);
        }
        else
            A.cam.fieldOfView = CalcFOV(140, A.aspectRatio, 4);

        A.bottomControlBtns = new AlphaGroup("bottomControlBtns");

        BtnChangeCont.SetInvisible();

        spots = new Spots();
        plexus = new Plexus();

        spots.SetRandomProp();
        plexus.SetRandomProp();

        GameObject.Find("btnNextLevel").GetComponent<Button>().onClick.AddListener(() => 
        {
            E.ClearLists();
            State.SaveStr("isFirst", "false");
            State.isFirst = "false";

            Transition.GoToScene("Menu");
        });

        A.UIstars = new Stars();
        A.complete = new Complete();
        Audio.PlaySound(Audio.startId);
        

        // Clears anything left under gameScene before the containers are created inside it.
        foreach(Transform child in gameScene.transform)
            Destroy(child.gameObject);

        // Container count follows difficulty: difficultyId 0 gives one container, 1 gives two.
        A.conts = new Cont[State.difficultyId + 1];


        for (int i = 0; i < A.conts.Length; i++)
            A.conts[i] = new Cont("cont" + i, gameScene);

        A.complete.SetActive(false);
        A.UIstars.SetInactive();


        if (State.difficultyId == 0)
            BtnChangeCont.SetInvisible();
        else
            BtnChangeCont.SetDefault();



        A.bottomControlBtns.SetActive(true);

        Form.CreateLines(A.imageId);
        Shape.Create();



        // Starts the first container 20° off its rest rotation; the momentum steps then spin it
        // further.
        A.conts[0].tf.RotateAround(A.conts[0].pivot, Vector3.up, 20f);
        


        E.AddUpdate(MoveMomentum);



    }


    /// <summary>
    /// Converts a horizontal angle to the vertical field of view Unity expects: v =
    /// 2·atan(tan(h/div)/aspect). For example, h=38, div=2, aspect=0.5 gives tan 19°≈0.344, divided
    /// by 0.5 ≈0.689, atan≈34.55°, so about 69.1°.
    /// </summary>
    float CalcFOV(float hFOVdeg, float aspectRatio, int div)
    {
        float hFov = hFOVdeg * Mathf.Deg2Rad;
        float vFov = (2.0f * Mathf.Atan((Mathf.Tan(hFov / div) / aspectRatio)));

        return vFov * Mathf.Rad2Deg;
    }

    public void MoveMomentum()
    {
        // degree starts at 4 and loses 4% per frame, falling below 0.1 after about 91 frames; the
        // spin then hands over to the slower decay and the path becomes visible.
        degree *= 0.96f;
        A.conts[0].tf.RotateAround(A.conts[0].pivot, Vector3.up, degree);

        if(degree < 0.1f)
        {
            E.RemoveUpdate(MoveMomentum);
            E.AddUpdate(MoveMomentum2);
            E.AddUpdate(SetUpTouchPath);

            touchPathSR.color = Color.white;
        }

    }

    public void MoveMomentum2()
    {
        degree *= 0.97f;
        A.conts[0].tf.RotateAround(A.conts[0].pivot, Vector3.up, degree);
    }

    private void SetUpTouchPath()
    {
        // Alpha rises by 0.03 per frame, so the circle is fully opaque after about 34 frames, when
        // its start position and the path size are captured.
        touchColor.a += 0.03f;
        touchCircleSr.color = touchColor;

        if (touchColor.a >= 1)
        {
            touchPathPos = touchPos = touchCircle.transform.position;
            touchPathSize = touchPathSR.size;

            E.RemoveUpdate(SetUpTouchPath);
            E.AddUpdate(MoveTouchPath);
        }

    }

    private void MoveTouchPath()
    {
        // Speed decays by 3% per frame, so the circle's total travel can never exceed 0.3/0.03 =
        // 10 units.
        touchPos.x += touchSpeed;
        touchSpeed *= 0.97f;

        touchCircle.transform.position = touchPos;

        // Keeps the path centred between x = -3 and the circle, with length equal to that
        // distance; a circle at x = 1 gives centre -1 and size 4.
        touchPathPos.x = (-3 + touchPos.x) * 0.5f;
        touchPath.transform.position = touchPathPos;

        touchPathSize.y = -(-3 - touchPos.x);
        touchPathSR.size = touchPathSize;

        if(touchPos.x >= 3)
        {
            E.RemoveUpdate(MoveTouchPath);
            E.AddUpdate(SetDownTouchPath);

            E.RemoveUpdate(MoveMomentum2);


            // The rotation is captured after the spin step is removed, so RotToEnd alone drives
            // the container from here.
            rot = A.conts[0].tf.rotation;

            E.AddUpdate(RotToEnd);
        }
    }

    private void SetDownTouchPath()
    {
        touchColor.a -= 0.02f;
        touchCircleSr.color = touchPathSR.color = touchColor;

        if (touchColor.a <= 0)
            E.RemoveUpdate(SetDownTouchPath);
    }

    private void RotToEnd()
    {
        // y shrinks by 7% per frame and snaps to 0 once below 0.0005, which ends the step through
        // the exact-zero check; a negative y is already below the threshold and snaps at once.
        rot.y *= 0.93f;

        if(rot.y < 0.0005f)
        {
            rot.y = 0;
        }

        A.conts[0].tf.rotation = rot;
        
        if(rot.y == 0f)
        {
            E.RemoveUpdate(RotToEnd);
            Complete.Start();
        }
    }
}
