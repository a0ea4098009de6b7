/*
 * Runs the difficulty panel. The main button fades the panel in or out, and two option entries
 * built in Start from objects named "_normal" and "_hard" set and save difficultyId. The chosen
 * option's label is then redrawn with highlight markup. In GameScene, a change of difficulty
 * reloads the puzzle through a local transition. Panel state lives in the statics isVisible and
 * alphaGroup, which Set and Init also use, so both need Start to have run first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BtnDifficulty : EventTrigger
{
    public static AlphaGroup alphaGroup;

    /// <summary>
    /// One option entry; its click handler is bound to this struct copy and reads the id and name
    /// set by the constructor.
    /// </summary>
    private struct Btn
    {
        public Text tx;
        public Button btn;
        public string name;
        public string id;

        public Btn(string _id)
        {
            id = _id;

            // The label text comes from A.text, keyed by the option's id.
            name = A.text[id];

            GameObject go = GameObject.Find(id);
            tx = go.GetComponent<Text>();
            btn = go.GetComponent<Button>();

            btn.onClick.AddListener(_SetDiff);

        }

        void _SetDiff()
        {
            isVisible = !isVisible;
            alphaGroup.StartHide();

            int prev_diffId = State.difficultyId;

            // "_normal" maps to 0 and every other id to 1; the same number is then used as the
            // index into btns.
            if (id == "_normal")
            { 
                State.difficultyId = 0;
            }
            else
            {
                State.difficultyId = 1;
            }

            State.SaveInt("difficulty", State.difficultyId);


            // Resets both labels to plain text before highlighting the chosen one, so only one
            // option is ever marked.
            for (int i = 0; i < btns.Length; i++)
                btns[i].tx.text = btns[i].name;

            Btn b = btns[State.difficultyId];
            b.tx.text = "<color=#00FAFF>● <b><size=46>" + b.name + "</size></b> ●</color>";



            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameScene")
            {
                // In the game scene the panel always counts as hidden after a choice, whatever the
                // toggle above left it as.
                isVisible = false;

                // Choosing the option that is already active does nothing more, so the puzzle only
                // reloads when the value actually changes.
                if (prev_diffId != State.difficultyId) 
                {
                    A.isReload = true;
                    Transition.GoToSceneLocal(A.CreatePuzzle);
                }
            }
        }
    }

    private static readonly Btn[] btns = new Btn[2];
    public static bool isVisible = false;



    void Start()
    {
        GameObject.Find("DIFFICULTY_name").GetComponent<Text>().text = A.text["_difficulty"];


        isVisible = false;
        alphaGroup = new AlphaGroup("difficultyLayer");

        GetComponent<Button>().onClick.AddListener(() =>
        {
            // Clicks during a running fade are ignored, which keeps isVisible in step with what
            // the layer is doing.
            if (!alphaGroup.inProcess)
            {
                if (isVisible) { alphaGroup.StartHide(); }
                else { alphaGroup.StartShow(); }

                isVisible = !isVisible;
            }
        });

        btns[0] = new Btn("_normal");
        btns[1] = new Btn("_hard");

        for (int i = 0; i < btns.Length; i++)
            btns[i].tx.text = btns[i].name;

        GameObject.Find("btnCloseDifficulty").GetComponent<Button>().onClick.AddListener(() => 
        {
            alphaGroup.StartHide();
            isVisible = !isVisible;
        });

        alphaGroup.SetActive(false);
    }

    public static void Init()
    {
        // difficultyId must be 0 or 1 here, since it indexes the two-entry btns array.
        Btn b = btns[State.difficultyId];
        b.tx.text = "<color=#00FAFF>● <b><size=46>" + b.name + "</size></b> ●</color>";
    }

    public static void Set(bool _isVisible)
    {
        isVisible = _isVisible;
        alphaGroup.SetActive(isVisible);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        Audio.PlayButton();
    }
}
