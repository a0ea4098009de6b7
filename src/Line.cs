/*
 * Holds one two-point line segment with its current and target end colours, and drives a
 * LineRenderer created from a prefab. The colour and alpha setters only fill the gradient keys;
 * SetRGBA then pushes them to the renderer. For that reason, CreateLineRenderer must run before
 * SetAlpha or MoveToFinalGradient.
 */
using UnityEngine;

[System.Serializable]
public class Line
{
	public GameObject go;
	public Transform tf;
	public Texture2D texture;
	public float widthScale = 1;
	public float width;
	public Material mat;
	public LineRenderer lr;

	/// <summary>
	/// Endpoints in pattern space; Generator writes and rotates them in place.
	/// </summary>
	public Vector3[] points = new Vector3[2];

	public Color color0;
	public Color color1;


	public string name;

	public Line(string _name = "line")
	{
		name = _name;
	}

	/// <summary>
	/// Instantiates the prefab under parent.tf, copies the endpoints into the renderer and starts
	/// at full opacity with the current colours.
	/// </summary>
	public void CreateLineRenderer(Cont parent, GameObject linePref, float _width)
	{
		go = GameObject.Instantiate(linePref,Vector3.zero,Quaternion.identity);
		go.name = name;
		tf = go.transform;
		tf.parent = parent.tf;

		lr = go.GetComponent<LineRenderer>();
		lr.positionCount = points.Length;
		for(int n=0;n<points.Length;n++)
		{
			lr.SetPosition(n, points[n]);
		}

		width = _width;
		scale.x = scale.y = width*3;
		lr.startWidth = width;

		SetColorLocal();
		SetAlphaLocal(1); 
		SetRGBA();
	}

	Gradient gradient = new Gradient();
	GradientColorKey[] grColorKeys = new GradientColorKey[2];  
	GradientAlphaKey[] grAlphaKeys = new GradientAlphaKey[2];
	Vector3 scale = new Vector3(1, 1, 1);
 
 public void SetGradient(Color _color0, Color _color1){
 	color0 = _color0;
	color1 = _color1;
 }
 public Color finalColor0;
  public Color finalColor1;
 /// <summary>
 /// Stores only the target colours; nothing changes on screen until MoveToFinalGradient runs.
 /// </summary>
 public void SetFinalGradient(Color _color0, Color _color1){
 	finalColor0 = _color0;
	finalColor1 = _color1;
 }
 /// <summary>
 /// Linear blend from the current colour by fraction f, then applied at once. f = 1 jumps straight
 /// to the final colours.
 /// </summary>
 public void MoveToFinalGradient(float f){
 	color0 = color0*(1-f) + finalColor0*f;
 	color1 = color1*(1-f) + finalColor1*f;
 	SetColorLocal();
 	SetRGBA();
 }
 void SetColorLocal()
 {
 	grColorKeys[0] = new GradientColorKey(color0, 0.0f);
 	grColorKeys[1] = new GradientColorKey(color1, 1.0f);
 }
	public void SetAlpha(float alpha)
	{
		SetAlphaLocal(alpha);
		SetRGBA();
	}

	void SetAlphaLocal(float alpha)
	{
		grAlphaKeys[0].alpha = grAlphaKeys[1].alpha = alpha;
	}
	void SetRGBA()
	{
		gradient.SetKeys(grColorKeys, grAlphaKeys);
		lr.colorGradient = gradient;
	}
	
	/// <summary>
	/// Multiplies the width, so repeated calls compound.
	/// </summary>
	public void SetGlow(float scaleMltpl)
	{
		lr.startWidth*=scaleMltpl;
	}

}
