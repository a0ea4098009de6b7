/*
 * Builds a random, radially symmetric line pattern into Form.linesList and colours it.
 * CreateRoundPattern scatters points along the positive y axis of one wedge, rotates them, then
 * joins them with JoinRandom, ConnectInSeries or ConnectAll. Each of those asks SumLines whether
 * the length budget is spent, and SumLines sets the shared stopNewLine flag once it is. The
 * wedge's lines are then mirrored across the y axis, copied once per segment around the circle,
 * possibly turned half a sector, and split where longer than 50 units. Colours blend two random
 * colours by distance from the origin, and ChangeShapeColor animates lines and particles toward
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

public class Generator : MonoBehaviour
{
  /// <summary>
  /// Points of the current wedge, shared by every join helper through an index; after
  /// SetRandomPoints, index 0 holds the highest point and index 1 the lowest.
  /// </summary>
  static List<Vector2> pointsList = new List<Vector2>();
  static Line line;
  static int pointsInSegmentAmount = 3;
  static int segmentsAmount = 4;

  static int[] segmentsAmounts = new int[]{
    4,5,6,7,8,9,10,11,12,14,16,20,24
  };

  /// <summary>
  /// Length budget for the whole pattern, counted after mirroring and cloning; SumLines compares
  /// linesSum against it.
  /// </summary>
  static float linesSumMaxBorder;
  public static float maxLinesSum = 69000;
  /// <summary>
  /// Angular width of one segment in radians, for example 2π/6 ≈ 1.047 when segmentsAmount is 6.
  /// </summary>
  static float anglePart;

  /// <summary>
  /// The pattern is built from the current pointsList contents, and the list is emptied only
  /// afterwards.
  /// </summary>
  public static void SetRandom()
  {
    CreateRoundPattern();
    pointsList.Clear();
  }

  public static void CreateRoundPattern()
  {
    stopNewLine = false;

    segmentsAmount = segmentsAmounts[UnityEngine.Random.Range(0,segmentsAmounts.Length)];
    // The integer Random.Range excludes its upper bound, so this gives 3..32 points 45% of the
    // time and 3..12 otherwise.
    if(UnityEngine.Random.Range(0f,1f)>0.55f)
      pointsInSegmentAmount = UnityEngine.Random.Range(3,33);
    else
      pointsInSegmentAmount = UnityEngine.Random.Range(3,13);

    // A 25% chance uses the full budget; otherwise the budget is a random value from 6000 up to
    // maxLinesSum.
    if(UnityEngine.Random.Range(0f,1f)>0.75f)
      linesSumMaxBorder = maxLinesSum;
    else
      linesSumMaxBorder = UnityEngine.Random.Range(6000,maxLinesSum);

    anglePart = Mathf.PI*2 / segmentsAmount;

    
    Vector3 [] line3DPoints;

    if(UnityEngine.Random.Range(0f,1f)>0.4f)
    {
      SetRandomPoints();
      Join();
      if(UnityEngine.Random.Range(0f,1f)>0.65f) Join();
    }
    else
    {
      // Second strategy: 1 to 19 rounds, each adding a new batch of points on the y axis and then
      // re-rotating every point in the list, including those from earlier rounds. The joins only
      // index the first pointsInSegmentAmount entries.
      int ii = UnityEngine.Random.Range(1,20);
      Vector2 v = Vector2.zero;
      v.y = R;
      pointsList.Add(v);
      while(ii>0)
      {
        ii--;
        for (int n = 0; n < pointsInSegmentAmount; n++)
        {
          v = Vector2.zero;
          v.y = UnityEngine.Random.Range(0,R);
          pointsList.Add(v);
        }
        for(int n=0;n<pointsList.Count;n++)
          pointsList[n] = RotateAngle(pointsList[n],Random.Range(-Mathf.PI,Mathf.PI));

        JoinRandom(0);
        JoinRandom(UnityEngine.Random.Range(0,pointsInSegmentAmount));
      }
    }

    
      // Mirroring runs before cloning so each rotated copy also carries the mirrored lines; this
      // is why SumLines weights each length by 2*segmentsAmount.
      MirrorLines();
      CloneLines();
      RotateStarTop();
    

    //Divide segments
    int max = Form.linesList.Count;
    float maxLen = 50f;
    // max is read before the loop, so appended halves are not split again. A 150-unit line becomes
    // two 75-unit lines, not four.
    for(int n=0;n<max;n++)
    {
      line3DPoints = Form.linesList[n].points;
      if(Vector3.Distance(line3DPoints[0],line3DPoints[1])>maxLen)
      {
        line = new Line();
        line.points[1] = line3DPoints[1];
        // Chained assignment: the midpoint becomes both the new line's start and the original
        // line's end, because line3DPoints refers to the stored array.
        line.points[0] = line3DPoints[1] = line3DPoints[0] + (line3DPoints[1]-line3DPoints[0])*0.5f;
        Form.linesList.Add(line);
      }
    }

    SetCenterLinesFinalColors2D();
  }

  /// <summary>
  /// Three strategies with probabilities 40%, 40% and 20%. The random and ConnectAll loops end only
  /// when SumLines raises stopNewLine.
  /// </summary>
  static void Join()
    {
      float randValue = UnityEngine.Random.Range(0f,1f);
      if(randValue>0.6f)
      {
        JoinRandom(0);
        JoinRandom(0);
        do
        {
          JoinRandom(UnityEngine.Random.Range(0,pointsInSegmentAmount));
        }while(!stopNewLine);
      }
      else if (randValue>0.2f)
      {
        for (int i = 0; i < pointsInSegmentAmount; i++)
        {
          ConnectInSeries(i);

          if(stopNewLine)
            break;
        }
        if(!stopNewLine && UnityEngine.Random.Range(0f,1f)>0.7f)
        {
            do
            {
              JoinRandom(UnityEngine.Random.Range(0,pointsInSegmentAmount));
            }while(!stopNewLine);
        }
      }
      else
      {
        JoinRandom(0);
        JoinRandom(0);
        do
        {
          // When the random _amount is at most _i + 1, ConnectAll adds no line and the loop simply
          // draws again.
          ConnectAll(UnityEngine.Random.Range(0,pointsInSegmentAmount),UnityEngine.Random.Range(1,pointsInSegmentAmount));
        }while(!stopNewLine);
      }
    }
  /// <summary>
  /// Places pointsInSegmentAmount points at random heights on the y axis, stretches them to span
  /// 0..R, and lifts very low points. It then rotates each point, either fully at random or with
  /// one randomly chosen _SetPointAngle strategy.
  /// </summary>
  static void SetRandomPoints()
  {
    Vector2 vector2;

    float yWideMin = R;
    float yWideMax = 0;
    int extremePointId0=0;
    int extremePointId1=0;
    for(int n=0;n<pointsInSegmentAmount;n++)
    {
      vector2 = Vector2.zero;
      vector2.y = UnityEngine.Random.Range(0,R);
      yWideMin = Mathf.Min(yWideMin,vector2.y);
      yWideMax = Mathf.Max(yWideMax,vector2.y);
      if(yWideMax==vector2.y)
        extremePointId0 = n;
      if(yWideMin==vector2.y)
        extremePointId1 = n;
      pointsList.Add(vector2);
    }

    //fit high
    //S = (h2*R)/h1
    float fitFactor = R/(yWideMax-yWideMin);
    // Stretch so the lowest point lands at 0 and the highest at R. With a minimum of 100, a
    // maximum of 300 and R = 470, fitFactor is 2.35, so 300 maps to 470.
    for(int n=0;n<pointsList.Count;n++)
    {
      vector2 = pointsList[n];
      vector2.y -= yWideMin;
      pointsList[n] = vector2*fitFactor;
    }
    //swap values
    Vector2 bufferVec = pointsList[extremePointId0];
    Vector2 bufferVec2 = pointsList[extremePointId1];
    // Moves the extreme points to indices 0 and 1, so JoinRandom(0) always starts from the top
    // point.
    pointsList[extremePointId0] = pointsList[0];
    pointsList[extremePointId1] = pointsList[1];
    pointsList[0] = bufferVec;
    pointsList[1] = bufferVec2;

    //fix too low 
    for(int n=0;n<pointsList.Count;n++)
    {
      vector2 = pointsList[n];
      // Points below 6% of R (28.2 when R is 470) are re-placed between 6% and 30% of R, keeping
      // them off the centre.
      if(vector2.y<R*0.06f)
        vector2.y = UnityEngine.Random.Range(R*0.06f,R*0.3f);
      pointsList[n] = vector2;
    }

    if(UnityEngine.Random.Range(0f,1f)>0.6f)
    {
      curId=0;
      while(curId<pointsList.Count)
      {
        pointsList[curId] = RotateAngle(pointsList[curId],UnityEngine.Random.Range(-Mathf.PI,Mathf.PI));
        curId++;
      }
    }
    else
    {
      // Upper angle for the _SetPointAngle strategies that use border; it lies between two segment
      // widths and π.
      border = UnityEngine.Random.Range(anglePart*2,Mathf.PI);

      // One strategy is picked per pattern and then applied to each point in turn through curId.
      SetPointAngle = _SetPointAngle[UnityEngine.Random.Range(0,_SetPointAngle.Length)];
      curId=0;
      while(curId<pointsList.Count)
      {
        SetPointAngle();
        curId++;
      }
    }
  }
  /// <summary>
  /// Sums the lines already in Form.linesList; the candidate line is not yet in the list. On
  /// overflow the previous total is kept and stopNewLine is set.
  /// </summary>
  static void SumLines()
  {
    float oldSum = linesSum;
    linesSum = 0;

    Line _line;

    for(int n=0;n<Form.linesList.Count;n++)
    {
      _line = Form.linesList[n];
      // Each wedge line appears twice (original and mirror) in every segment; a 100-unit line with
      // 6 segments therefore counts as 1200.
      linesSum += Vector2.Distance(_line.points[0],_line.points[1])*2*segmentsAmount;
      if(linesSum>linesSumMaxBorder)
      {
        linesSum = oldSum;
        stopNewLine = true;
        break;
      }
    }
  }
  /// <summary>
  /// Joins point _i to a random other point. With 5 points, _i = 4 and a draw of 4, f becomes 5 and
  /// then wraps to 0.
  /// </summary>
  static void JoinRandom(int _i)
  {
    line = new Line();
    line.points[0] = pointsList[_i];
    var f = UnityEngine.Random.Range(0,pointsInSegmentAmount);
    if(f==_i) f++;
    if(f==pointsInSegmentAmount) f=0;
    line.points[1] = pointsList[f];

    SumLines();
    if(stopNewLine)
      return;

    Form.linesList.Add(line);
  }

  /// <summary>
  /// Joins point _i to its next neighbour, wrapping the last point back to point 0.
  /// </summary>
  static void ConnectInSeries(int _i)
  {
    line = new Line();
    line.points[0] = pointsList[_i];
    var f = _i+1;
    if(f==pointsInSegmentAmount) f=0;
    line.points[1] = pointsList[f];

    SumLines();
    if(stopNewLine)
      return;

    Form.linesList.Add(line);
  }
  /// <summary>
  /// Fans out from point _i to each later point below _amount, stopping at the first line that hits
  /// the budget.
  /// </summary>
  static void ConnectAll(int _i,int _amount)
  {
    for(int n=_i+1;n<_amount;n++)
    {
      line = new Line();
      line.points[0] = pointsList[_i];
      line.points[1] = pointsList[n];

      SumLines();
      if(stopNewLine)
        return;

      Form.linesList.Add(line);
    }
  }
  static void MirrorLines()
  {
    // The count is captured first so the loop does not mirror the mirrored lines it appends.
    var _Count = Form.linesList.Count;
    for(int n=0;n<_Count;n++)
    {
      line = new Line();
      line.points[0] = Form.linesList[n].points[0];
      line.points[1] = Form.linesList[n].points[1];
      
      line.points[0].x*=-1;
      line.points[1].x*=-1;

      Form.linesList.Add(line);
    }


  }
  /// <summary>
  /// Adds segmentsAmount − 1 rotated copies of the current lines, for example 5 extra copies at
  /// 60°, 120° and so on for 6 segments.
  /// </summary>
  static void CloneLines(){
    var _Count = Form.linesList.Count;
    for(int m=1;m<segmentsAmount;m++)
    {
      for(int n=0;n<_Count;n++)
      {
        line = new Line();
        line.points[0] = RotateAngle(Form.linesList[n].points[0],anglePart*m);
        line.points[1] = RotateAngle(Form.linesList[n].points[1],anglePart*m);
        Form.linesList.Add(line);
      }
    }
  }

/// <summary>
/// For odd segment counts only, it finds the endpoint nearest the top point (0, R) and the endpoint
/// nearest that point turned by half a sector. If the turned point has the closer endpoint, every
/// line is rotated by half a sector.
/// </summary>
static void RotateStarTop()
{
  if(segmentsAmount%2!=0)
  {
    Vector2 forBisect = Vector2.zero;
    Vector2 rotated = Vector2.zero;

    forBisect.y = rotated.y = Generator.R;
    rotated = RotateAngle(rotated,anglePart*0.5f);

    float forBisectLen = Generator.R*3;
    float rotatedLen = Generator.R*3;

    Line _line;
    for(int n=0;n<Form.linesList.Count;n++)
    {
      _line = Form.linesList[n];
      forBisectLen = Mathf.Min(forBisectLen,Vector2.Distance(forBisect,_line.points[0]));
      forBisectLen = Mathf.Min(forBisectLen,Vector2.Distance(forBisect,_line.points[1]));

      rotatedLen = Mathf.Min(rotatedLen,Vector2.Distance(rotated,_line.points[0]));
      rotatedLen = Mathf.Min(rotatedLen,Vector2.Distance(rotated,_line.points[1]));
    }

    if(rotatedLen<forBisectLen)
    {
      for(int n=0;n<Form.linesList.Count;n++)
      {
        _line = Form.linesList[n];
        _line.points[0] = RotateAngle(_line.points[0],anglePart*0.5f);
        _line.points[1] = RotateAngle(_line.points[1],anglePart*0.5f);
      }
    }
  }
}

  /// <summary>
  /// Rotates counter-clockwise about the origin through polar form; a zero-length point is returned
  /// unchanged, which avoids dividing by zero.
  /// </summary>
  static Vector2 RotateAngle(Vector2 _point,float _angle)
  {
    float R = Vector2.Distance(Vector2.zero,_point);
    
    if(R==0)
      return _point;

    // acos gives only 0..π, so the sign of y restores the lower half-plane. For example, (0, 470)
    // gives π/2, and adding π/2 yields about (−470, 0).
    float NewAngle = Mathf.Acos(_point.x/R);
    if (_point.y < 0)
      NewAngle *= -1;

    NewAngle = NewAngle + _angle;

    return new Vector2()
    {
      x = R * Mathf.Cos(NewAngle),
      y = R * Mathf.Sin(NewAngle)
    };
  }

  public static float linesSum;

  /// <summary>
  /// Set by SumLines and cleared at the start of CreateRoundPattern; it halts every join loop.
  /// </summary>
  static bool stopNewLine;

  /// <summary>
  /// Picks new colours, stores them as final colours, then sets the current colours from 3D
  /// distances scaled by Form.scale.
  /// </summary>
  public static void ResetLinesColors(){
    SetCenterLinesFinalColors2D();
    for(int n=0;n<Form.linesList.Count;n++)
    {
      SetLinesColors3D(Form.linesList[n]);
    }
  }

  public static void SetLinesColors3D(Line _line)
  {
    float R = Generator.R*Form.scale;
    _line.SetGradient(GetColorByDist(Vector3.Distance(Vector3.zero,_line.points[0]),R),GetColorByDist(Vector3.Distance(Vector3.zero,_line.points[1]),R));
  }

  /// <summary>
  /// Stores target colours without applying them; MoveToFinalGradient blends toward them later.
  /// </summary>
  public static void SetCenterLinesFinalColors2D()
  {
    SetColors();
    Line _line;
    for(int n=0;n<Form.linesList.Count;n++)
    {
      _line = Form.linesList[n];
      _line.SetFinalGradient(GetColorByDist(Vector2.Distance(Vector2.zero,_line.points[0]),R),GetColorByDist(Vector2.Distance(Vector2.zero,_line.points[1]),R));
    }
  }

  /// <summary>
  /// The factor is not clamped: with R = 470, distance 0 gives −0.2, about 75 gives 0, and 470
  /// gives 1.05.
  /// </summary>
  static Color GetColorByDist(float _dist,float _R)
  {
    _dist = _dist*1.25f - _R*0.2f;
    float factor = _dist/_R;
    return color1*factor+color0*(1-factor);
  }

  /// <summary>
  /// Picks two colours, each with a 5% chance of coming from A.cleanColors indices 0..5. If every
  /// channel of the two lies within 0.5, color1 becomes color0's inverse, for contrast.
  /// </summary>
  public static void SetColors()
  {
    color0 = color1 = Color.black;

    if(Random.Range(0f,1f) > 0.95)
    {
      color0 = A.cleanColors[Random.Range(0 ,6)];
    }
    else
    {
      if(Random.Range(0f,1f) > 0.5f)
        color0 = A.SetRandColor(color0 ,Random.Range(0f,0.6f));

      color0 = A.SetRandColor(color0 ,1);
    }


    if(Random.Range(0f,1f) > 0.95)
    {
      color1 = A.cleanColors[Random.Range(0 ,6)];
    }
    else
    {
      if(Random.Range(0f,1f) > 0.5f)
        color1 = A.SetRandColor(color1 ,Random.Range(0f,0.6f));

      color1 = A.SetRandColor(color1 ,1);
    }

    color0.a =color1.a = 0.9f;

    float colorBorder = 0.5f;
    if(Mathf.Abs(color0.r-color1.r)<colorBorder &&
       Mathf.Abs(color0.g-color1.g)<colorBorder &&
       Mathf.Abs(color0.b-color1.b)<colorBorder)
    {
      color1.r = 1-color0.r;
      color1.g = 1-color0.g;
      color1.b = 1-color0.b;
    }
    
    color0 = FixColor(color0);
    color1 = FixColor(color1);
  }

  static readonly float factorR = 214f/256f;
  static readonly float factorG = 117f/256f;

  /// <summary>
  /// Channel-sum ceiling of about 1.605, that is 0.7 times the largest sum FixColor allows after
  /// clamping red and green.
  /// </summary>
  static readonly float colorLimit = (factorR + factorG + 1f)*0.7f;
  /// <summary>
  /// Clamps red to about 0.836 and green to about 0.457. If r + g + b still exceeds colorLimit, all
  /// three are scaled so the sum equals it; for example (0.836, 0.457, 1) is scaled by 0.7.
  /// </summary>
  static Color FixColor(Color _color){
    
    if(_color.r>factorR)
    {
      _color.r = factorR;
    }
    if(_color.g>factorG)
    {
      _color.g = factorG;
    }

    float b = _color.r+_color.g+_color.b;
    if(b>colorLimit)
    {
      b = colorLimit/b;
      _color.r *= b;
      _color.g *= b;
      _color.b *= b;
    }

    return _color;
  }

  public static Color color0;
  public static Color color1;


  static float R = 470;

  static int curId;
  static float border;
  /// <summary>
  /// Rotation strategy chosen from _SetPointAngle; it works on pointsList[curId].
  /// </summary>
  static System.Action SetPointAngle;


/// <summary>
/// Resets the blend step and registers ChangeShapeColor with E.AddUpdate.
/// </summary>
public static void StartChangeShapeColor(){
  f = 0;
  E.AddUpdate(ChangeShapeColor);
}
static float f = 0;
/// <summary>
/// Each call blends every line toward its final colours by f, which rises by 0.01 per call. Because
/// each blend starts from the already blended colour, the approach compounds. Registration is
/// removed once f reaches 1.
/// </summary>
static void ChangeShapeColor(){
  if(f>=1)
  {
    E.RemoveUpdate(ChangeShapeColor);
    f+=0.01f;
    return;
  }
  for(int n=0;n<Form.linesList.Count;n++)
  {
    Form.linesList[n].MoveToFinalGradient(f);
  }

  // Line n of each container drives particles 2n and 2n+1 with its two end colours, and the
  // colours are then pushed to the particle system.
  for(int i=0;i<A.conts.Length;i++)
  {
    for(int n=0;n<A.conts[i].linesList.Count;n++)
    {
        line = A.conts[i].linesList[n];
        A.conts[i].ps.SetColor(n*2,line.color0);
        A.conts[i].ps.SetColor(n*2+1,line.color1);
    }
    A.conts[i].ps.SetAllParticles();
  }
  
  f+=0.01f;
}

/// <summary>
/// Point-rotation strategies: mostly a half-sector or a small angle, up to π, up to border, or a
/// random pick between those two. The last entry calls a random entry, possibly itself again.
/// </summary>
static System.Action[] _SetPointAngle = new System.Action[]{
  ()=>{
    if(Random.Range(0f,1f)>0.8f)
      pointsList[curId] = RotateAngle(pointsList[curId],anglePart*0.5f);
    else
    {
      if(Random.Range(0f,1f)>0.2f)
        pointsList[curId] = RotateAngle(pointsList[curId],Random.Range(0f,anglePart*0.5f));
    }
  },
  ()=>  pointsList[curId] = RotateAngle(pointsList[curId],Random.Range(0f,Mathf.PI)),
  ()=>  pointsList[curId] = RotateAngle(pointsList[curId],Random.Range(0f,border)),
  ()=>
  {
    if(Random.Range(0f,1f)>0.5f)  
      pointsList[curId] = RotateAngle(pointsList[curId],Random.Range(0f,Mathf.PI));
    else
    pointsList[curId] = RotateAngle(pointsList[curId],Random.Range(0f,border));
  },
  ()=>{_SetPointAngle[UnityEngine.Random.Range(0,_SetPointAngle.Length)]();}
};
}
