/*
 * Runs the level-complete sequence once Control calls the static Start. _Start scores the solve,
 * saving a personal record and an unlocked level for picture levels. It then registers glow
 * callbacks that scale line and particle glow up to MAX_SCALING and back down. When the particle
 * glow has fallen to f, CompleteLevel shows the stats and button layers, counts the points text up
 * toward the new total, and floats the added-points label upward before fading it. priorPoints and
 * step are shared between _Start, CompleteLevel and SetPointsText.
 */
using System;
using QuameTec;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Complete {
    /// <summary>
    /// Three awards per difficulty: difficulty d starts at index 3d, then the fastest, middle and
    /// slowest time bands add 0, 1 or 2.
    /// </summary>
    private int[] pointsAmounts = new int[] {100, 50, 10, 500, 250, 50, 1000, 500, 100};

    private readonly Text time;
    private readonly Text points, completeLevelText, recordText;
    private readonly GameObject record, statsLayer;
    private readonly AlphaText addedPointsTx;
    private int lineId, addedPoints;
    private readonly AlphaGroup btnsCompleteLayer;
    private Vector3 startPos = new Vector3(0f, -100f, 0f), pos = new Vector3(0f, -100f, 0f);

    public static AlphaGroup completeStatsLayer;
    public static Action Start;

    private const float scaleSpeed = 1.02f, MAX_SCALING = 2.5f;
    private float linesScaling = 1f, particlesScaling = 1f, f = 0.95f;
    private int pointsFactor = 1;

    public Complete() {
        time = GameObject.Find("Time").GetComponent<Text>();
        points = GameObject.Find("Points").GetComponent<Text>();
        completeLevelText = GameObject.Find("completeLevelText").GetComponent<Text>();

        addedPointsTx = new AlphaText("AddedPoints");

        record = GameObject.Find("record");
        recordText = record.GetComponent<Text>();

        // Wider screens (aspect above 0.6) move the record text up 50 and the stats layer down 50;
        // narrower ones offset the record by A.topMenuPos.
        if(A.aspectRatio > 0.6f) {
            record.transform.localPosition += new Vector3(0f, 50f, 0f);

            statsLayer = GameObject.Find("statsLayer");
            statsLayer.transform.localPosition += new Vector3(0f, -50f, 0f);
        } else {
            record.transform.localPosition += A.topMenuPos;
        }

        record.SetActive(false);

        completeStatsLayer = new AlphaGroup("completeStatsLayer");
        btnsCompleteLayer = new AlphaGroup("btnsСompleteLayer");

        SetActive(false);
        // Publishing _Start through the static Start lets Control.RotateToFinish trigger it
        // without holding this object.
        Start = _Start;
    }

    /// <summary>
    /// Example: difficulty 1 calls SetPoints(3); a time between timeRecord1 and timeRecord2 picks
    /// pointsAmounts[4] = 250, and pointsFactor 2 reduces it to 125 before it is added and saved.
    /// </summary>
    private void SetPoints(int start) {
        if(A.spentTime < A.timeRecord1) {
            addedPoints = pointsAmounts[start];
        } else {
            if(A.spentTime < A.timeRecord2) {
                addedPoints = pointsAmounts[start + 1];
            } else {
                addedPoints = pointsAmounts[start + 2];
            }
        }

        addedPoints /= pointsFactor;
        State.points += addedPoints;
        State.SaveInt("points", State.points);
    }

    public void SetActive(bool isVis) {
        completeStatsLayer.SetActive(isVis);
        record.SetActive(isVis);
        btnsCompleteLayer.SetActive(isVis);
    }

    int priorPoints, step;
    private void _Start() {
        // When A.boolStartingGame is set, no points, record or unlock are touched; only the glow
        // runs, and CompleteLevel then clears the flag.
        if(!A.boolStartingGame) {
            priorPoints = State.points;

            record.SetActive(false);
            if(!A.isRandomForm) {
                string recordKey = "rec" + State.difficultyId + A.imagesGroupName + A.imageId;
                // A record is saved only when it is the first time or it is faster; a slower solve
                // halves this award.
                if(!State.HasKey(recordKey) || A.spentTime < State.LoadF(recordKey)) {
                    State.SaveF(recordKey, A.spentTime);
                    pointsFactor = 1;
                    recordText.text = A.text["_Personal_Record"];
                    record.SetActive(true);
                } else pointsFactor = 2;

                // Finishing level n unlocks n + 1, but solvedCurrId never moves down when an
                // earlier level is replayed.
                if(State.solvedCurrId < A.imageId + 1) {
                    State.solvedCurrId = A.imageId + 1;
                }
                if(!A.isRandomForm) State.SaveInt(A.imagesGroupName + "_solved_id", State.solvedCurrId);
            } else {
                if(A.isReload) pointsFactor = 2;
                else pointsFactor = 1;
            }

            if(State.difficultyId == 0) SetPoints(0);
            else if(State.difficultyId == 1) SetPoints(3);
            else if(State.difficultyId == 2) SetPoints(6);
        }
        linesScaling = particlesScaling = 1f;

        E.AddUpdate(UpLineGlow);
        E.AddUpdate(UpParticlesGlow);
        Audio.PlaySound(Audio.endId);
    }

    /// <summary>
    /// Multiplies every line's glow by 1.02 per call; linesScaling tracks the product and passes
    /// 2.5 after 47 calls, when the down phase takes over.
    /// </summary>
    private void UpLineGlow() {
        linesScaling *= scaleSpeed;

        for(lineId = 0;lineId < Form.linesList.Count;lineId++) {
            Form.linesList[lineId].SetGlow(scaleSpeed);
        }

        if(linesScaling > MAX_SCALING) {
            E.RemoveUpdate(UpLineGlow);
            E.AddUpdate(DownLineGlow);
        }
    }

    private void DownLineGlow() {
        linesScaling /= scaleSpeed;
        float v = 1/scaleSpeed;
        for(lineId = 0;lineId < Form.linesList.Count;lineId++) {
            Form.linesList[lineId].SetGlow(v);
        }

        if(linesScaling <= 1 && particlesScaling <= 1) {
            E.RemoveUpdate(DownLineGlow);
        }
    }

    private void UpParticlesGlow() {
        particlesScaling *= scaleSpeed;
        SetParticlesGlow(scaleSpeed);
        if(particlesScaling > MAX_SCALING) {
            E.RemoveUpdate(UpParticlesGlow);
            E.AddUpdate(DownParticlesGlow);
        }
    }

    private void DownParticlesGlow() {
        particlesScaling /= scaleSpeed;
        SetParticlesGlow(1/scaleSpeed);
        // Particles keep dimming below 1 until f = 0.95, about 50 down calls after a peak near
        // 2.54, and only then does the level finish; this callback stays registered until
        // CompleteLevel removes it.
        if(linesScaling <= 1 && particlesScaling <= f) {
            CompleteLevel();
        }
    }

    private void SetParticlesGlow(float _mtpl) {
        for(int i = 0;i < A.conts.Length;i++) {
            A.conts[i].ps.SetGlow(_mtpl);
        }
    }

    private void CompleteLevel() {
        E.RemoveUpdate(DownLineGlow);
        E.RemoveUpdate(DownParticlesGlow);
        A.UIstars.SetTimeAndStars(A.spentTime);
        completeStatsLayer.StartShow();
        btnsCompleteLayer.StartShow();

        if(A.boolStartingGame) {
            A.boolStartingGame = false;
            return;
        }

        // Time is shown to three decimals, rounding halves away from zero.
        time.text = Math.Round(A.spentTime, 3, MidpointRounding.AwayFromZero) + " " + A.text["_seconds"];
        // Points count up in about 20 steps of at least 1.
        step = Math.Max(1, (State.points - priorPoints)/20);
        points.text = priorPoints + " " + A.text["_points"];
        completeLevelText.text = A.imageId + "";

        // Registered again below; AddUpdate ignores the repeat, so this runs once a frame.
        E.AddUpdate(SetPointsText);

        addedPointsTx.SetActive(true);
        addedPointsTx.tx.text = "+" + addedPoints;
        addedPointsTx.tf.localPosition = pos = startPos;
        E.AddUpdate(SetAddedPointsText);

        E.AddUpdate(SetPointsText);
        A.isReload = false;
    }

    int updateId;
    private void SetPointsText() {
        // Only every fourth call advances the count. Example: 1000 prior points and 250 gained
        // give step 12, so there are 21 advances, the last clamped to 1250.
        if(updateId < 3) {
            updateId++;
            return;
        }
        updateId = 0;

        priorPoints += step;
        if(priorPoints >= State.points) {
            priorPoints = State.points;
            E.RemoveUpdate(SetPointsText);
        }
        points.text = priorPoints + " " + A.text["_points"];
    }

    private void SetAddedPointsText() {
        pos.y += 8f;
        addedPointsTx.tf.localPosition = pos;
        // The label rises 8 units per call from y = -100 and passes 350 after 57 calls; at full
        // alpha it starts hiding, and once the fade reaches zero the callback is removed.
        if(pos.y > 350f) {
            if(addedPointsTx.tx.color.a == 1f) {
                addedPointsTx.StartHide();
            } else if(addedPointsTx.tx.color.a <= 0f) {
                E.RemoveUpdate(SetAddedPointsText);
            }
        }
    }
}
