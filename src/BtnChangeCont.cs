/*
 * Cycles this button's sprite through one of two sprite sets on each click and tells the control
 * to switch containers. The static delegates let other code reset the button for the current
 * difficulty, hide it, or trigger a switch. They point at whichever instance ran Awake most
 * recently. The sprites are loaded once and shared by all instances.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BtnChangeCont : EventTrigger
{
    public delegate void dAct();
    public static dAct SetDefault;
    public static dAct SwitchState;
    public static dAct SetInvisible;


    Image img;
    static Sprite[] sprites;
    int id;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
        SetDefault = _SetDefault;
        SwitchState = OnClick;
        SetInvisible = _SetInvisible;

        if (sprites == null)
        {
            // Indices 0–1 form the two-sprite cycle and indices 2–4 the three-sprite cycle; each
            // texture is cut as a 150x150 rect with a centred pivot.
            sprites = new Sprite[5] {  Sprite.Create(Resources.Load<Texture2D>("textures/buttons/d1l1"), new Rect(0.0f, 0.0f, 150, 150), new Vector2(0.5f, 0.5f), 100),
                                    Sprite.Create(Resources.Load<Texture2D>("textures/buttons/d1l2"), new Rect(0.0f, 0.0f, 150, 150), new Vector2(0.5f, 0.5f), 100),

                                    Sprite.Create(Resources.Load<Texture2D>("textures/buttons/d2l1"), new Rect(0.0f, 0.0f, 150, 150), new Vector2(0.5f, 0.5f), 100),
                                    Sprite.Create(Resources.Load<Texture2D>("textures/buttons/d2l2"), new Rect(0.0f, 0.0f, 150, 150), new Vector2(0.5f, 0.5f), 100),
                                    Sprite.Create(Resources.Load<Texture2D>("textures/buttons/d2l3"), new Rect(0.0f, 0.0f, 150, 150), new Vector2(0.5f, 0.5f), 100)};
        }

        img = GetComponent<Image>();

    }

    void OnClick()
    {
        // Advances within the current cycle and wraps: 0→1→0, and 2→3→4→2, because reaching 2
        // resets to 0 and reaching 5 resets to 2.
        id++;
        if (id == 2) { id = 0; }
        else if (id == 5) { id = 2; }
        img.overrideSprite = sprites[id];

        A.control.ChangeCont();
    }

    void _SetDefault()
    {
        // difficultyId 1 selects the two-sprite cycle and 2 the three-sprite cycle; any other
        // value keeps the current sprite and id but still shows the button.
        if (State.difficultyId == 1)
        {
            img.overrideSprite = sprites[0];
            id = 0;
        }
        else if (State.difficultyId == 2)
        {
            img.overrideSprite = sprites[2];
            id = 2;
        }

        gameObject.SetActive(true);
    }


    void _SetInvisible()
    {
        gameObject.SetActive(false);
    }
}
