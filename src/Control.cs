/*
 * Handles the player's rotation of the puzzle layers in A.conts and detects the solve. Begin
 * resets touch handlers, scatters every layer with a random rotation plus a shared decaying spin,
 * and makes conts[0] active. InitRotation, on the first touch or from the timeout, stops the spin
 * and hides the other layers. Drags rotate the active layer in 3D; the z-rotation button or a
 * second touch turn it about the view axis, and fast releases leave momentum. Each release checks
 * the finish condition, and a solve removes the touch handlers, straightens every layer in
 * RotateToFinish, then calls Complete.Start.
 */
using System;
using QuameTec;
using UnityEngine;

public class Control {
    public delegate void DelStartTouchBtnRot(Vector3 btnPos);

    private float screenCoefficient;
    public static Action StartRotateHelp;
    private Cont activeCont;
    private int activeContId;
    private float degree, touchX, touchY, vectorAngleY;
    private Action timeout;
    private Vector3 rotDir = new Vector3(0f, 0f, 0f), chaoticallyDir;
    private Quaternion rotation;
    private float trueXYrot = 0.025f, trueZdegreeRot = 7f, chaoticallyAngle;
    private float priorTime;
    private Vector2 rotPoint;
    private float degreeZ, degreeZprior;
    private readonly float finishSpeed = 0.85f;
    public static DelStartTouchBtnRot StartTouchBtnRot;

    public Control() {
        // Scales touch deltas to a 1080-pixel-wide reference; on a 540-wide screen the factor is
        // 2, so the same swipe turns the layer as far.
        screenCoefficient = 1080f/Screen.width;
        StartRotateHelp = _StartRotateHelp;
    }

    private void SwapCont() {
        activeContId++;
        if(activeContId >= A.conts.Length)
            activeContId = 0;
        activeCont = A.conts[activeContId];
    }

    public void Begin() {
        activeContId = 0;
        activeCont = A.conts[activeContId];
        StartTouchBtnRot = _StartTouchBtnRot;
        E.RemoveUpdate(RotateToFinish);
        E.RemoveUpdate(MoveMomentum);
        E.ClearTouchLists();
        E.AddTouchStart(InitRotation);
        // InitRotation clears this timeout and unregisters itself, so it runs once, on whichever
        // comes first.
        timeout = E.SetTimeout(InitRotation, 4f);
        E.AddTouchStart(StartFreeRotation);
        E.AddTouchMove(RotateByMove);
        E.AddTouchEnd(StopRotation);

        E.AddTouchStart1(StartMultiTouchRot);
        E.AddTouchMove1(MultiTouchRotByZ);

        chaoticallyDir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
        chaoticallyAngle = UnityEngine.Random.Range(5f, 10f);
        for(int i = 0;i < A.conts.Length;i++) {
            SetRandomRotation(A.conts[i]);
        }

        E.AddUpdate(RotateChaoticallyCont);
        A.startTime = Time.time;
        GameSDKAd.Instance.LoadOrShowBannerAd();
    }

    public void SetRandomRotation(Cont cont) {
        Vector3 dir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));

        float angle = UnityEngine.Random.Range(45f, 300f);
        cont.tf.RotateAround(cont.pivot, dir, angle);
    }

    public void ChangeCont() {
        activeCont.StartHide();
        SwapCont();
        activeCont.StartShow();
    }

    private void RotateChaoticallyCont() {
        for(int i = 0;i < A.conts.Length;i++) {
            RotateChaoticallyCurrentCont(A.conts[i]);
        }
    }

    private void RotateChaoticallyCurrentCont(Cont cont) {
        cont.tf.RotateAround(cont.pivot, chaoticallyDir, chaoticallyAngle);
        // The angle is shared by all layers and decays on every layer's turn, so with three layers
        // it falls by 0.98³ per pass.
        chaoticallyAngle *= 0.98f;
    }

    private void InitRotation() {
        E.ClearTimeout(timeout);
        // Starts at index 1: conts[0] is the active layer after Begin and stays fully shown.
        for(int i = 1;i < A.conts.Length;i++) {
            A.conts[i].StartHide();
        }
        E.RemoveUpdate(RotateChaoticallyCont);
        E.RemoveTouchStart(InitRotation);
    }

    public void StartFreeRotation() {
        degree = 0;
        E.RemoveUpdate(MoveMomentum);
    }

    private void RotateByMove() {
        if(A.isMovementProhibition)
            return;

        priorTime = Time.time;

        if(A.isButtonZrotation) {
            TouchRotByZ(rotPoint.y, rotPoint.x);
            return;
        }

        // The drag delta becomes an axis perpendicular to it, (-dy, dx), and a negative angle
        // equal to its length. Example: a 20-pixel drag right on a 1080-wide screen gives axis (0,
        // 2, 0) and degree -2.
        rotDir = (E.touch - E.touchPrior)*0.1f * screenCoefficient;
        vectorAngleY = rotDir.y;
        rotDir.y = rotDir.x;
        rotDir.x = -vectorAngleY;
        touchX = rotDir.x;
        touchY = rotDir.y;
        degree = -Mathf.Sqrt(touchX*touchX + touchY*touchY);
        activeCont.tf.RotateAround(activeCont.pivot, rotDir, degree);
    }

    private void _StartTouchBtnRot(Vector3 _rotPoint) {
        if(A.isMovementProhibition)
            return;

        rotPoint = _rotPoint;
        degreeZ = Mathf.Atan2(rotPoint.y - E.touch.y, rotPoint.x - E.touch.x) * 180f / Mathf.PI;
    }

    private void TouchRotByZ(float touchY, float touchX) {
        degreeZprior = degreeZ;
        degreeZ = Mathf.Atan2(touchY - E.touch.y, touchX - E.touch.x) * 180f / Mathf.PI;
        degree = degreeZ - degreeZprior;
        degree = A.FixDegree(degree);
        // Turns per event are clamped to ±10°; a change of 25° becomes 25 × 10/25 = 10.
        if(Mathf.Abs(degree) > 10f) {
            degree *= Mathf.Abs(10f/degree);
        }

        rotDir = Vector3.forward;

        activeCont.tf.RotateAround(activeCont.pivot, rotDir, degree);
    }

    private void StartMultiTouchRot() {
        if(A.isMovementProhibition)
            return;

        degreeZ = Mathf.Atan2(E.touch1.y - E.touch.y, E.touch1.x - E.touch.x) * 180f / Mathf.PI;
    }

    private void MultiTouchRotByZ() {
        if(A.isMovementProhibition)
            return;

        TouchRotByZ(E.touch1.y, E.touch1.x);
    }

    public void StopRotation() {
        // IsFinishPosition comes first and may stop the puzzle itself. Momentum then needs a last
        // move of over 15 units made within 0.1 s of release.
        if(!IsFinishPosition() && Vector2.Distance(E.touch, E.touchPrior) > 15f && Time.time - priorTime < 0.1f) {
            degree *= 0.85f;
            E.AddUpdate(MoveMomentum);
        }
    }

    public void MoveMomentum() {
        degree *= 0.92f;
        activeCont.tf.RotateAround(activeCont.pivot, rotDir, degree);
        // Example: a release at -5° becomes -4.25°, and at ×0.92 per call it takes 65 calls to
        // fall under 0.02°.
        if(Mathf.Abs(degree) < 0.02f) {
            E.RemoveUpdate(MoveMomentum);
        }
    }

    private struct Help {
        public Quaternion rot;
        public int step;
        public float speed;
        public float changeSpeed;
    }
    Help help;
    Cont helpCont;
    private void _StartRotateHelp() {
        E.RemoveUpdate(MoveHelp);
        A.isMovementProhibition = true;
        help.step = 50;
        help.speed = 0.94f;
        // Speed rises from 0.94 by 0.0012 per step and reaches 1 at the end of the 50 steps, so
        // the x and y quaternion parts shrink fast at first and then gently.
        help.changeSpeed = (1f - help.speed)/help.step;
        help.rot = activeCont.tf.rotation;
        helpCont = activeCont;
        Audio.PlaySound(Audio.startId);
        // MoveHelp is registered through E.SetTimeout with 0.2f, and input stays blocked by
        // isMovementProhibition until MoveHelp ends.
        E.SetTimeout(delegate {
            E.AddUpdate(MoveHelp);
        }, 0.2f);
    }

    private void MoveHelp() {
        if(help.step == 0 || helpCont != activeCont) {
            E.RemoveUpdate(MoveHelp);
            A.isMovementProhibition = false;
            return;
        }
        help.rot.x *= help.speed;
        help.rot.y *= help.speed;
        activeCont.tf.rotation = help.rot;
        help.step--;
        help.speed += help.changeSpeed;
    }

    Cont cont;
    private bool GetFinishPos(Quaternion _rotation) {
        // Small x and y quaternion parts mean the layer is turned mostly about z only, which still
        // counts as solved.
        return (Mathf.Abs(_rotation.x) < trueXYrot && Mathf.Abs(_rotation.y) < trueXYrot);
    }

    private bool IsFinishPosition() {
        // Difficulty 0 checks only the first layer; higher difficulties need every layer to pass
        // GetFinishPos and neighboring layers' z angles to lie within 7°.
        if(State.difficultyId == 0) {
            if(GetFinishPos(A.conts[0].tf.rotation)) {
                StopPuzzle();
                return true;
            }
        } else {
            for(int i = 0;i < A.conts.Length;i++) {
                if(!GetFinishPos(A.conts[i].tf.rotation)) {
                    return false;
                }
            }
            for(int i = 0;i < A.conts.Length-1;i++) {
                if(Mathf.Abs(A.FixDegree(A.conts[i].tf.eulerAngles.z) - A.FixDegree(A.conts[i + 1].tf.eulerAngles.z)) > trueZdegreeRot) {
                    return false;
                }
            }
            StopPuzzle();
            return true;
        }
        return false;
    }

    private void StopPuzzle() {
        A.bottomControlBtns.StartHide();
        E.RemoveTouchStart(InitRotation);
        E.RemoveTouchStart(StartFreeRotation);
        E.RemoveTouchMove(RotateByMove);
        E.RemoveTouchEnd(StopRotation);
        E.RemoveTouchStart1(StartMultiTouchRot);
        E.RemoveTouchMove1(MultiTouchRotByZ);

        E.AddUpdate(RotateToFinish);

        A.spentTime = Time.time - A.startTime;

        if(State.difficultyId > 0) {
            FinishlinesAlpha();
        }
        if(A.isRandomForm) {
            Generator.StartChangeShapeColor();
        } else {
            State.LevelCompleted(A.imagesGroupName + A.imageId);
        }
    }

    private void FinishlinesAlpha() {
        for(int i = 0;i < A.conts.Length;i++) {
            if(A.conts[i] != activeCont) {
                A.conts[i].StartShow();
            }
        }
    }

    private void RotateToFinish() {
        for(int i = 0;i < A.conts.Length;i++) {
            cont = A.conts[i];
            rotation = cont.tf.rotation;
            // Shrinking x, y and z while keeping w pulls each layer toward the identity rotation.
            rotation.x *= finishSpeed;
            rotation.y *= finishSpeed;
            rotation.z *= finishSpeed;
            A.conts[i].tf.rotation = rotation;

            // The first layer whose parts all fall under 0.001 snaps every layer to identity;
            // reusing i also ends the outer loop, so Complete.Start is called once.
            if(Mathf.Abs(rotation.x) < 0.001f && Mathf.Abs(rotation.y) < 0.001f && Mathf.Abs(rotation.z) < 0.001f) {
                E.RemoveUpdate(RotateToFinish);
                for(i = 0;i < A.conts.Length;i++)
                    A.conts[i].tf.rotation = Quaternion.identity;
                Complete.Start();
            }
        }
    }
}
