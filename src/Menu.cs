/*
 * Builds the scrolling level list for the main menu or for one image group. The first Start in a
 * run loads previews, spreads three top buttons across the screen and builds eight sprites from
 * language-specific textures into static fields. After a 0.01 s delay, LateStart loads the frame
 * prefabs, picks the level count from the scene name, restores the saved scroll position and calls
 * Create. Create sets the title sprite and width, sizes the content, and places alternating left
 * and right frames two per row. On Main it also inserts group and generator buttons at fixed
 * indices, pushing later rows down. OnGUI saves the scroll position on each press.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class Menu : MonoBehaviour
{
    /// <summary>
    /// Being static, the flag stays false after the first Start, so the one-time setup and the
    /// static sprites persist across later menu loads.
    /// </summary>
    static bool isFirstStart = true;

    GameObject levelPrefLeft, levelPrefRight;
    static GameObject[] generators = new GameObject[5];
    GameObject[] levels;
    int levelCount, offsetY = 0, height;
    Vector3 pos;

    public static Sprite[] sprites;
    RectTransform content;
    GameObject level, butterflies, crystals, hearts, menuName;
    Image menuNameImg;
    RectTransform menuNameRT;
    /// <summary>
    /// Title width for each group, used as sizeDelta.x in Create; a group name not listed here
    /// makes the dictionary lookup throw.
    /// </summary>
    Dictionary<string, int> menuNameWidths = new Dictionary<string, int>
    {
        { "Main", 300 },
        { "Hearts", 350 },
        { "Crystals", 500 },
        { "Butterflies", 550 },
    };
    string keyPosY;

    Texture2D menuNameTexture;
    Sprite menuNameSprite;
    void Start ()
    {
        if (isFirstStart)
        {
            isFirstStart = false;
            A.LoadPreviews();
            GameObject[] g =
            {
                GameObject.Find ("btnHome"),
                GameObject.Find ("btnDifficulty"),
                GameObject.Find ("btnSound"),
            };
            // The three buttons go to 10%, 90% and 50% of the screen width; at 1080 px that is x =
            // 108, 972 and 540.
            Vector2 pos = g[0].transform.position;
            pos.x = Screen.width / 10F;
            g[0].transform.position = pos;
            pos = g[2].transform.position;
            pos.x = Screen.width - Screen.width / 10F;
            g[2].transform.position = pos;
            pos = g[1].transform.position;
            pos.x = Screen.width / 2F;
            g[1].transform.position = pos;

            // Indices 0 to 2 hold the group buttons, and 3 to 7 the generator buttons, read as
            // sprites[i + 3].
            sprites = new Sprite [8];
            Rect rect = new Rect (0, 0, 400, 400);
            Vector2 pivot = new Vector2 (0.5f, 0.5f);
            sprites[0] = Sprite.Create (Resources.Load<Texture2D> ("textures/buttons/" + A.lan + "/butterfliesLevels"), rect, pivot, 1F);
            sprites[1] = Sprite.Create (Resources.Load<Texture2D> ("textures/buttons/" + A.lan + "/crystalsLevels"), rect, pivot, 1F);
            sprites[2] = Sprite.Create (Resources.Load<Texture2D> ("textures/buttons/" + A.lan + "/heartsLevels"), rect, pivot, 1F);
            sprites[3] = Sprite.Create (Resources.Load<Texture2D> ("textures/buttons/" + A.lan + "/generator"), rect, pivot, 1F);
            sprites[4] = Sprite.Create (Resources.Load<Texture2D> ("textures/buttons/" + A.lan + "/generator1"), rect, pivot, 1F);
            sprites[5] = Sprite.Create (Resources.Load<Texture2D> ("textures/buttons/" + A.lan + "/generator2"), rect, pivot, 1F);
            sprites[6] = Sprite.Create (Resources.Load<Texture2D> ("textures/buttons/" + A.lan + "/generator3"), rect, pivot, 1F);
            sprites[7] = Sprite.Create (Resources.Load<Texture2D> ("textures/buttons/" + A.lan + "/generator4"), rect, pivot, 1F);
        }
        StartCoroutine (LateStart (0.01F));
    }

    IEnumerator LateStart (float waitTime)
    {
        yield return new WaitForSeconds (waitTime);

        TopBtnsLayer.SetBgAlpha (true);

        levelPrefLeft = Resources.Load<GameObject> ("prefabs/levelFrameLeft");
        levelPrefRight = Resources.Load<GameObject> ("prefabs/levelFrameRight");
        content = GetComponent<RectTransform> ();
        menuName = GameObject.Find ("menuName");
        menuNameImg = menuName.GetComponent<Image> ();
        menuNameRT = menuName.GetComponent<RectTransform> ();

        // The "Menu" scene always shows the Main group with A.levelAmount levels; any other scene
        // shows 10 levels of the group already set in A.imagesGroupName.
        if (SceneManager.GetActiveScene ().name == "Menu")
        {
            A.imagesGroupName = "Main";
            levelCount = A.levelAmount;
        }
        else
        {
            levelCount = 10;
        }

        // The scroll offset is saved and restored under the group name, so each group keeps its
        // own position.
        keyPosY = A.imagesGroupName;
        if (State.HasKey (keyPosY))
        {
            content.localPosition = new Vector3 (0, State.LoadF (keyPosY), 0);
        }
        State.solvedCurrId = State.LoadInt (A.imagesGroupName + "_solved_id");
        Create ();
    }

    void OnGUI ()
    {
        if ((Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Began) || Input.GetMouseButtonDown (0))
        {
            // content is null until LateStart has run, so presses before that save nothing.
            if (content)
            {
                State.SaveF (keyPosY, content.localPosition.y);
            }
        }
    }

    void Create ()
    {
        menuNameTexture = Resources.Load<Texture2D> ("textures/" + A.lan + "/menuName" + A.imagesGroupName);
        menuNameSprite = Sprite.Create (menuNameTexture, new Rect (0, 0, menuNameTexture.width, menuNameTexture.height), new Vector2 (0.5f, 0.5f), 100);
        menuNameImg.overrideSprite = menuNameSprite;
        menuNameRT.sizeDelta = new Vector2 (menuNameWidths[A.imagesGroupName], 70);
        menuNameImg.color = Color.white;

        if (A.imagesGroupName == "Main")
        {
            GameObject.Find ("Butterflies").GetComponent<Image> ().overrideSprite = sprites[0];
            GameObject.Find ("Crystals").GetComponent<Image> ().overrideSprite = sprites[1];
            GameObject.Find ("Hearts").GetComponent<Image> ().overrideSprite = sprites[2];

            // Generators are looked up again on every Main build, and each one's click starts a
            // random-form game at image 1.
            for (int i = 0; i < generators.Length; i++)
            {
                generators[i] = GameObject.Find ("Generator" + i);
                generators[i].GetComponent<Image> ().overrideSprite = sprites[i + 3];
                generators[i].GetComponent<Button> ().onClick.AddListener (delegate
                {
                    A.imageId = 1;
                    A.isRandomForm = true;
                    Transition.GoToScene("GameScene");
                });
            }

            hearts = GameObject.Find ("Hearts");
            crystals = GameObject.Find ("Crystals");
            butterflies = GameObject.Find ("Butterflies");

            offsetY = 700;
            // For example, 100 levels give 98·220 + 700 + 6400 = 28660, while a 10-level group
            // gives 8·220 + 600 + 500 = 2860.
            height = (levelCount - 2) * 220 + offsetY + 6400;
        }
        else
        {
            offsetY = 600;
            height = (levelCount - 2) * 220 + offsetY + 500;
        }

        RectTransform conts = GetComponent<RectTransform> ();
        Vector2 contsPos = conts.sizeDelta;
        contsPos.y = height;
        conts.sizeDelta = contsPos;
        levels = new GameObject [levelCount];

        for (int i = 0; i < levelCount; i++)
        {
            // An even index gets a left frame at y = -i·220 - offsetY, and the odd index after it
            // gets a right frame at the same height. With offsetY 600, levels 0 and 1 sit at -600
            // and levels 2 and 3 at -1040.
            if (i % 2 == 0)
            {
                level = Instantiate (levelPrefLeft, transform);
                contsPos = level.transform.localPosition;
                contsPos.y = -i * 220 - offsetY;
            }
            else
            {
                level = Instantiate (levelPrefRight, transform);
                contsPos = level.transform.localPosition;
                contsPos.y = -(i - 1) * 220 - offsetY;
            }
            levels[i] = level;
            level.transform.localPosition = contsPos;
            BtnLevel scr = level.GetComponent<BtnLevel> ();
            scr.id = i + 1;
            scr.imagesGroupName = A.imagesGroupName;

            // Indices that are not below levelCount are never reached, so their buttons keep their
            // scene positions.
            if (A.imagesGroupName == "Main")
            {
                if (i == 3)
                {
                    SetAddLevelsPos (generators[0], i);
                }
                else if (i == 7)
                {
                    SetAddLevelsPos (crystals, i);
                }
                else if (i == 11)
                {
                    SetAddLevelsPos (butterflies, i);
                }
                else if (i == 15)
                {
                    SetAddLevelsPos (hearts, i);
                }
                else if (i == 25)
                {
                    SetAddLevelsPos (generators[1], i);
                }
                else if (i == 49)
                {
                    SetAddLevelsPos (generators[2], i);
                }
                else if (i == 75)
                {
                    SetAddLevelsPos (generators[3], i);
                }
                else if (i == 99)
                {
                    SetAddLevelsPos (generators[4], i);
                }
            }
        }
    }

    /// <summary>
    /// Puts the button 570 below the frame at _i, which was stored in levels just before, and adds
    /// 700 to offsetY so that later frames move down. For example, at i = 3 the frame is at -1140
    /// and the button at -1710, and frame 4 then lands at -2280 instead of -1580.
    /// </summary>
    void SetAddLevelsPos (GameObject _btn, int _i)
    {
        pos = _btn.transform.localPosition;
        pos.y = levels[_i].transform.localPosition.y - 570;
        _btn.transform.localPosition = pos;
        offsetY += 700;
    }
}
