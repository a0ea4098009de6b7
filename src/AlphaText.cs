/*
 * Fades a UI Text in or out by changing only its alpha in steps of 0.05 inside callbacks passed to
 * E.AddUpdate, which remove themselves once the target is reached. Fading up switches the
 * GameObject on when alpha starts at zero, and fading down switches it off on reaching zero.
 * StartShow and StartHide each remove the opposite callback first, so both directions never run
 * together.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaText
{
    GameObject go;
    public Text tx;
    public Transform tf;
    /// <summary>
    /// Target alpha for showing; UpAlpha stops once alpha reaches or passes it.
    /// </summary>
    public float alphaBorder = 1F;
    Color color = Color.white;

    public AlphaText (string name)
    {
        go = GameObject.Find (name);
        tx = go.GetComponent<Text> ();
        tf = go.GetComponent<Transform> ();
        // The RGB comes from the Text as it is found, and later steps write back only a new alpha.
        color = tx.color;
    }

    public void SetActive (bool _isActive)
    {
        go.SetActive (_isActive);
        if (_isActive)
        {
            color.a = alphaBorder;
        }
        else
        {
            color.a = 0;
        }
        tx.color = color;
    }

    void UpAlpha ()
    {
        if (color.a <= 0F)
        {
            go.SetActive (true);
        }
        color.a += 0.05F;
        // Alpha is not clamped, so a border of 0.52 stops at about 0.55, while the default 1 takes
        // 20 steps from 0.
        if (color.a >= alphaBorder)
        {
            E.RemoveUpdate (UpAlpha);
        }
        tx.color = color;
    }

    public void StartShow ()
    {
        E.RemoveUpdate (DownAlpha);
        E.AddUpdate (UpAlpha);
    }

    public void StartHide ()
    {
        E.RemoveUpdate (UpAlpha);
        E.AddUpdate (DownAlpha);
    }

    public void DownAlpha ()
    {
        color.a -= 0.05F;
        if (color.a <= 0F)
        {
            go.SetActive (false);
            E.RemoveUpdate (DownAlpha);
        }
        tx.color = color;
    }
}
