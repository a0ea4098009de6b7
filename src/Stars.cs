/*
 * Shows one to three result stars, chosen by comparing the time spent with two record thresholds,
 * and animates them in turn. Every chosen star starts active, at scale 6 and fully transparent.
 * MoveStar, passed to E.AddUpdate, shrinks only the current star by 0.92 per call, snaps it to
 * scale 1 and then moves on to the next with a sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class Stars
{
    Star star;
    Star [] stars = new Star [3];
    float starsLength;
    int starId;
    Vector3 startScale = new Vector3 (6, 6, 1);
    Vector3 finishScale = new Vector3 (1, 1, 1);
    Color color = new Color (1, 1, 1, 1);

    public Stars ()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            star = stars [i] = new Star ();
            star.go = GameObject.Find ("Star" + (i + 1));
            star.tf = star.go.transform;
            star.img = star.go.GetComponent <Image> ();
        }
        SetInactive ();
    }

    public void SetInactive ()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            stars [i].go.SetActive (false);
        }
    }

    public void SetTimeAndStars (float spentTime)
    {
        // Spent time at or below timeRecord1 gives 3 stars, at or below timeRecord2 gives 2, and
        // anything slower gives 1.
        if (spentTime <= A.timeRecord1)
        {
            starsLength = 3;
        }
        else if(spentTime <= A.timeRecord2)
        {
            starsLength = 2;
        }
        else
        {
            starsLength = 1;
        }
        for (int i = 0; i < starsLength; i++)
        {
            stars [i].go.SetActive (true);
            stars [i].tf.localScale = startScale;
            // Stars that wait their turn stay active but invisible, because MoveStar only touches
            // the current one.
            color.a = 0;
            stars [i].img.color = color;
        }
        starId = 0;
        star = stars[starId];
        E.AddUpdate (MoveStar);
        Audio.PlaySound (Audio.starsId);
    }

    void MoveStar ()
    {
        star.tf.localScale *= 0.92F;
        // Alpha is 1/scale², so it is about 0.03 at scale 6 and 0.25 at scale 2; the scale falls
        // from 6 to 1 or below in 22 calls.
        color.a = 1F / Mathf.Pow (star.tf.localScale.x, 2);
        star.img.color = color;
        color.a *= 0.8F;
        if (star.tf.localScale.x <= 1)
        {
            star.tf.localScale = finishScale;
            if (starId < starsLength - 1)
            {
                Audio.PlaySound (Audio.starsId);
                starId++;
                star = stars [starId];
            }
            else
            {
                E.RemoveUpdate (MoveStar);
            }
        }
    }
}

/// <summary>
/// Holds the object, transform and image of one star, filled in by the Stars constructor.
/// </summary>
class Star
{
    public GameObject go;
    public Transform tf;
    public Image img;
}
