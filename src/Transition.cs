/*
 * Fades a full-screen image to cover scene changes. Start shows it opaque and fades it out, then
 * runs the action given to SetInit. GoToScene fades to black, destroys the tracked particle
 * systems and loads the scene; OnSceneLoaded then sets the top buttons and fades back in.
 * GoToSceneLocal fades to black, runs an action without loading, and fades out. The Ad variants
 * pass through A.CheckPurchasing and a 0.3 s delay before continuing. All fades share the static
 * color and alphaImg and move alpha by 0.08 per frame through E update callbacks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using YsoCorp.GameUtils;

public class Transition : MonoBehaviour
{
    static Image alphaImg;
    static Color color;

    static string levelName;

    /// <summary>
    /// At 0.08 per frame, a full fade takes about 13 frames (1/0.08 = 12.5).
    /// </summary>
    const float speed = 0.08f;

    static System.Action act; 
    string sceneName;

    public static System.Action LocalAct;
    static System.Action AdAct;

    void Start()
    {
        alphaImg = GetComponent<Image>();
        alphaImg.enabled = true;

        color = alphaImg.color;
        color.a = 1f;

        alphaImg.color = color;

        SceneManager.sceneLoaded += OnSceneLoaded;

        E.SetTimeout(() =>
        {
            TopBtnsLayer.topBtnsLayer.SetActive(false);
        }, 0.02f);

        // act must already be set through SetInit when this fade ends, since it is invoked
        // directly.
        E.AddUpdate(DecreaseBlackAndAct);
    }

    public static void SetInit(System.Action _act) { act = _act; }

    void DecreaseBlackAndAct()
    {
        alphaImg.color = color;

        if (color.a <= 0f)
        {
            color.a = 0f;
            alphaImg.color = color;
            alphaImg.enabled = false;

            E.RemoveUpdate(DecreaseBlackAndAct);

            act();

            A.SetScaleIfIpad();
        }

        color.a -= speed;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        sceneName = SceneManager.GetActiveScene().name;
        // The top buttons are shown only in Menu, GameScene and SubMenu and hidden in every other
        // scene.
        if (sceneName == "Menu" || sceneName == "GameScene" || sceneName == "SubMenu")
            TopBtnsLayer.topBtnsLayer.SetActive(true);
        else
            TopBtnsLayer.topBtnsLayer.SetActive(false);

        color.a = 1.0f;
        alphaImg.color = color;


        A.SetScaleIfIpad();

        E.AddUpdate(DecreaseBlack);
    }

    public static void GoToScene(string _levelName)
    {
        levelName = _levelName;

        alphaImg.enabled = true;
        color.a = 0f;

        alphaImg.color = color;


        E.AddUpdate(IncreaseBlackAndGoToScene);
    }

    static void IncreaseBlackAndGoToScene()
    {
        alphaImg.color = color;

        if (color.a >= 1.0f)
        {
            color.a = 1.0f;
            alphaImg.color = color;

            E.RemoveUpdate(IncreaseBlackAndGoToScene);

            // Destroys and removes entries from the front of the shared list until it is empty,
            // before the scene is replaced.
            while(ParticleSys.systems.Count>0)
            {
                Destroy(ParticleSys.systems[0]);
                ParticleSys.systems[0] = null;
                ParticleSys.systems.RemoveAt(0);
            }

            System.GC.Collect();
            // Hides the difficulty panel so it is not left open in the next scene.
            BtnDifficulty.Set(false);

            SceneManager.LoadScene("scenes/" + levelName);
        }



        color.a += speed;

    }

    public static void GoToSceneLocal(System.Action _LocalAct)
    {
        LocalAct = _LocalAct;

        alphaImg.enabled = true;
        color.a = 0f;

        alphaImg.color = color;

        E.AddUpdate(IncreaseBlackAndAct);
    }

    static void IncreaseBlackAndAct()
    {
        alphaImg.color = color;

        if (color.a >= 1.0f)
        {
            E.RemoveUpdate(IncreaseBlackAndAct);

            color.a = 1.0f;
            alphaImg.color = color;

            E.AddUpdate(DecreaseBlack);

            BtnDifficulty.Set(false);
            System.GC.Collect();

            // LocalAct runs while the screen is fully black; DecreaseBlack was queued before it,
            // so the fade-out follows.
            LocalAct();
        }

        color.a += speed;
    }

    static void DecreaseBlack()
    {
        alphaImg.color = color;

        if (color.a <= 0f)
        {
            color.a = 0f;
            alphaImg.color = color;
            alphaImg.enabled = false;

            E.RemoveUpdate(DecreaseBlack);
        }

        color.a -= speed;
    }

    static void Ad_IncreaseBlackAndAct()
    {
        alphaImg.color = color;

        if (color.a >= 1.0f)
        {
            color.a = 1.0f;

            alphaImg.color = color;

            E.RemoveUpdate(Ad_IncreaseBlackAndAct);



            // Once the screen is black, the purchase check runs, then a 0.3 s timeout starts the
            // fade-out and the stored action.
            A.CheckPurchasing(() =>
            {
                E.SetTimeout(() =>
                {
                    E.AddUpdate(DecreaseBlack);
                    AdAct();
                }, 0.3f);
            });
        }

        color.a += speed;
    }

    public static void GoToSceneWithAdLocal(System.Action _LocalAct)
    {
        alphaImg.enabled = true;


        AdAct = _LocalAct;

        E.AddUpdate(Ad_IncreaseBlackAndAct);
    }

    public static void GoToSceneWithAd(string _levelName)
    {
        alphaImg.enabled = true;
        levelName = _levelName;

        // The deferred action here queues the scene-loading fade step, so the scene loads only
        // after the purchase check and delay.
        AdAct = () =>
        {
            E.AddUpdate(IncreaseBlackAndGoToScene);
        };

        E.AddUpdate(Ad_IncreaseBlackAndAct);
    }
}
