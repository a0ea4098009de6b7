/*
 * Gathers touch and mouse input and hands it to registered callbacks. OnGUI polls the input,
 * tracks the single-finger and two-finger states, writes the shared static positions (touch,
 * touchPrior, touch1, touchV3) and then runs the matching callback list; listeners read those
 * statics rather than receiving arguments. Update runs a separate list each frame, which also
 * drives the timers made by SetTimeout. The Add methods skip delegates that are already present,
 * and Escape calls BtnHome.Home.
 */
using System.Collections.Generic;
using UnityEngine;

public class E : MonoBehaviour
{
  public static int info;

  public static Vector2 touch;
  public static Vector2 touch1;
  /// <summary>
  /// Holds the position from the previous move; TouchMove and TouchEnd1 shift touch into it before
  /// reading the new position.
  /// </summary>
  public static Vector2 touchPrior;
  public static Vector3 touchV3;
  private static bool isTouch = false;
  private static bool isMultiTouch = false;

  public static Camera cam;

  private static List<System.Action> touchStartCallbacks = new List<System.Action>();
  private static List<System.Action> touchMoveCallbacks = new List<System.Action>();
  private static List<System.Action> touchEndCallbacks = new List<System.Action>();
  private static List<System.Action> touchStart1Callbacks = new List<System.Action>();
  private static List<System.Action> touchMove1Callbacks = new List<System.Action>();
  private static List<System.Action> updateCallbacks = new List<System.Action>();

  private static int methodId;
  private static Vector2 moveTouch;

  void Start()
  {
    cam = Camera.main;
  }

  public static void ClearLists()
  {
    updateCallbacks.Clear();
    ClearTouchLists();
  }

  public static void ClearTouchLists()
  {
    touchStartCallbacks.Clear();
    touchMoveCallbacks.Clear();
    touchEndCallbacks.Clear();
    touchStart1Callbacks.Clear();
    touchMove1Callbacks.Clear();
  }

  public static void GetLists()
  {
    // All the counts are ints, so this logs their sum as one number rather than each list.
    Debug.Log(updateCallbacks.Count + touchStartCallbacks.Count + touchMoveCallbacks.Count + touchEndCallbacks.Count +
              touchStart1Callbacks.Count + touchMove1Callbacks.Count);
  }

  void Update()
  {
    for (methodId = 0; methodId < updateCallbacks.Count; methodId++)
    {
      System.Action method = updateCallbacks[methodId];
      method();
      // A callback that removed itself or an earlier one moved the next one down to this index.
      if (methodId < updateCallbacks.Count && updateCallbacks[methodId] != method) methodId--;
    }
  }


  void OnGUI()
  {
    // Touch input takes priority; the mouse branches below run only when no finger is down.
    if (Input.touchCount > 0)
    {
      if (Input.touchCount == 1)
      {
        // OnGUI can run several times in one frame, once per GUI event, so the isTouch flag keeps
        // a single press from starting twice.
        if (!isTouch)
        {
          if (Input.GetTouch(0).phase == TouchPhase.Began) TouchStart();
        }
        if (isTouch)
        {
          if (Input.GetTouch(0).phase == TouchPhase.Moved) TouchMove();
          else if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled) TouchEnd();
        }
        // Returning to one finger ends any two-finger state, so a later second finger triggers
        // TouchStart1 again.
        isMultiTouch = false;
      }
      else if (!isMultiTouch)
      {
        if ((Input.GetTouch(1).phase == TouchPhase.Began) || (Input.GetTouch(0).phase == TouchPhase.Began))
        {
          TouchStart1();
        }
      }
      else
      {
        if ((Input.GetTouch(1).phase == TouchPhase.Moved) || (Input.GetTouch(0).phase == TouchPhase.Moved))
        {
          TouchMove1();
        }
        if ((Input.GetTouch(1).phase == TouchPhase.Ended) || (Input.GetTouch(0).phase == TouchPhase.Ended))
        {
          TouchEnd1();
        }
      }
    }
    else if ((!isTouch) && (Input.GetMouseButtonDown(0)))
    {
      TouchStart();
    }
    else if (isTouch)
    {
      // Mouse X and Mouse Y report per-frame motion, so a held button with no motion sends no
      // move.
      if ((Input.GetAxis("Mouse X") != 0) || (Input.GetAxis("Mouse Y") != 0))
        TouchMove();
      if (Input.GetMouseButtonUp(0))
      {
        TouchEnd();
      }
    }
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      BtnHome.Home();
    }


  }

  private static void TouchStart()
  {
    isTouch = true;
    touch = touchPrior = GetTouch();
    touchV3 = cam.ScreenToWorldPoint(touch);
    for (methodId = 0; methodId < touchStartCallbacks.Count; methodId++)
    {
      System.Action method = touchStartCallbacks[methodId];
      method();
      // A callback that removed itself or an earlier one moved the next one down to this index.
      if (methodId < touchStartCallbacks.Count && touchStartCallbacks[methodId] != method) methodId--;
    }
  }

  private static void TouchMove()
  {
    moveTouch = GetTouch();
    // Skips repeated calls with an unchanged position, so move callbacks see only real motion and
    // touchPrior is not overwritten by the same point.
    if (touch == moveTouch) return;
    touchPrior = touch;
    touch = GetTouch();
    touchV3 = cam.ScreenToWorldPoint(touch);
    for (methodId = 0; methodId < touchMoveCallbacks.Count; methodId++)
    {
      touchMoveCallbacks[methodId]();
    }
  }

  /*устаревшее*/
  private static void CursorMove()
  {
    // Places the cursor where the pointer's ray meets the z = 0 plane.
    A.cursor.transform.position = GetWorldPositionOnPlane(GetTouch(), 0);
  }

  private static void TouchEnd()
  {
    isTouch = false;
    for (methodId = 0; methodId < touchEndCallbacks.Count; methodId++)
    {
      touchEndCallbacks[methodId]();
    }
  }

  private static void TouchStart1()
  {
    isMultiTouch = true;
    touch1 = Input.touches[1].position;
    touch = Input.touches[0].position;
    for (methodId = 0; methodId < touchStart1Callbacks.Count; methodId++)
    {
      touchStart1Callbacks[methodId]();
    }
  }

  private static void TouchMove1()
  {
    touch = Input.touches[0].position;
    touch1 = Input.touches[1].position;
    for (methodId = 0; methodId < touchMove1Callbacks.Count; methodId++)
    {
      touchMove1Callbacks[methodId]();
    }
  }

  private static void TouchEnd1()
  {
    // Lifting either finger ends the whole gesture through the ordinary end callbacks. The finger
    // still down is then not in its Began phase, so no new drag starts until it is lifted and
    // pressed again.
    isMultiTouch = isTouch = false;
    touchPrior = touch;
    touch = GetTouch();
    for (methodId = 0; methodId < touchEndCallbacks.Count; methodId++)
    {
      touchEndCallbacks[methodId]();
    }
  }

  private static Vector2 GetTouch()
  {
    // The first finger wins over the mouse; with no touches this returns the mouse position in
    // pixels.
    if (Input.touchCount > 0) return Input.touches[0].position;
    return Input.mousePosition;
  }

  private static Vector3 GetWorldPositionOnPlane(Vector3 screenPosition, float z)
  {
    Ray ray = cam.ScreenPointToRay(screenPosition);
    Plane xy = new Plane(Vector3.forward, new Vector3(0, 0, z));
    float distance;
    // Unity sets distance to 0 when the ray runs parallel to the plane, so in that case the result
    // is the ray's origin.
    xy.Raycast(ray, out distance);
    return ray.GetPoint(distance);
  }

  public static void AddTouchStart(System.Action _method)
  {
    if (touchStartCallbacks.IndexOf(_method) == -1)
    {
      touchStartCallbacks.Add(_method);
    }
  }
  public static void RemoveTouchStart(System.Action _method)
  {
    touchStartCallbacks.Remove(_method);
  }

  public static void AddTouchMove(System.Action _method)
  {
    if (touchMoveCallbacks.IndexOf(_method) == -1)
    {
      touchMoveCallbacks.Add(_method);
    }
  }
  public static void RemoveTouchMove(System.Action _method)
  {
    touchMoveCallbacks.Remove(_method);
  }

  public static void AddTouchEnd(System.Action _method)
  {
    if (touchEndCallbacks.IndexOf(_method) == -1)
    {
      touchEndCallbacks.Add(_method);
    }
  }
  public static void RemoveTouchEnd(System.Action _method)
  {
    touchEndCallbacks.Remove(_method);
  }

  public static void AddTouchStart1(System.Action _method)
  {
    if (touchStart1Callbacks.IndexOf(_method) == -1)
    {
      touchStart1Callbacks.Add(_method);
    }
  }
  public static void RemoveTouchStart1(System.Action _method)
  {
    touchStart1Callbacks.Remove(_method);
  }

  public static void AddTouchMove1(System.Action _method)
  {
    if (touchMove1Callbacks.IndexOf(_method) == -1)
    {
      touchMove1Callbacks.Add(_method);
    }
  }
  public static void RemoveTouchMove1(System.Action _method)
  {
    touchMove1Callbacks.Remove(_method);
  }

  public static void AddUpdate(System.Action _method)
  {
    if (updateCallbacks.IndexOf(_method) == -1)
    {
      updateCallbacks.Add(_method);
    }
  }
  public static void RemoveUpdate(System.Action _method)
  {
    updateCallbacks.Remove(_method);
  }

  /// <summary>
  /// Returns the per-frame check itself, as the handle for ClearTimeout. Started at Time.time 5.0
  /// with 2 seconds, it fires on the first frame at or after 7.0. It removes itself before calling
  /// the method, so the method may start a new timeout.
  /// </summary>
  public static System.Action SetTimeout(System.Action _method, float _seconds)
  {
    float startTime = Time.time;
    void target()
    {
      if (Time.time - startTime >= _seconds)
      {
        RemoveUpdate(target);
        _method();
      }
    }
    AddUpdate(target);

    return target;
  }

  public static void ClearTimeout(System.Action _method)
  {
    RemoveUpdate(_method);
  }
}
