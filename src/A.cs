using System.Collections.Generic;
using UnityEngine;

public class A : MonoBehaviour
{
	public delegate void DelCreateNewPuzzle(int _step);

	public static int levelAmount = 170;
	public static bool isRandomForm = false;
	public static bool isReload = false;
	public static bool isMovementProhibition = false;
	public static float aspectRatio = 0.5f;
	public static bool isVertical = false;
	public static Color[] cleanColors = { Color.red, Color.blue, Color.green, Color.yellow, new Color(1, 0.5f, 0, 1), Color.cyan, Color.magenta };
	public static bool isButtonZrotation = false;
	public static bool isVerticalCutting = true;
	public static string imagesGroupName = "Main";
	public static int imageId = 1;
	public static Dictionary<string, bool> isTrueImages = new Dictionary<string, bool>(130);
	public static float timeRecord1 = 20;
	public static float timeRecord2 = 60;
	public static Vector3 topMenuPos = Vector3.zero;
	public static int seanceId = 1;
	public static bool boolStartingGame = false;
	public static bool dataPermissions = false;
	public static string lan = "zh";
	public static int adsStep = 5;

	public static Cont[] conts;
	public static Material starMat;
	public static GameObject cursor;
	public static AlphaGroup bottomControlBtns;
	public static Control control;
	public static Complete complete;
	public static Vector3 camForward;
	public static Stars UIstars;
	public static float startTime;
	public static float spentTime;
	public static GameObject goLevelName;

	public static System.Action CreatePuzzle;
	public static DelCreateNewPuzzle SetPuzzle;

	public static float[] normalRecords;
	public static float[] hardRecords;

	public static Dictionary<string, string> text;

	public static Camera cam;
	public static Transform camTf;

	public static A th;

	public static GameObject linePrefBright;
	public static GameObject linePrefGenerator;
	public static GameObject linePrefGeneratorSoft;

	public static Material pointMatBright;
	public static Material pointMatGenerator;
	public static Material pointMatGeneratorSoft;

	public static Sprite[] menuMainSprites;

	void Awake()
	{
		lan = "zh";
		text = new Dictionary<string, string>() {
			{ "_seconds", "秒" },
			{ "_points", "分" },
			{ "_Personal_Record", "个人记录" },
			{ "_Absolute_Record", "绝对记录" },
			{ "_difficulty", "困难选择:" },
			{ "_normal", "标准 (+100 分)" },
			{ "_hard", "困难 (+500 分)" },
		};
		th = this;
		DontDestroyOnLoad(transform.gameObject);
		GameObject go = GameObject.Find("camera");
		cam = go.GetComponent<Camera>();
		camTf = go.transform;
		Application.targetFrameRate = 60;
#if UNITY_IOS || UNITY_ANDROID
		aspectRatio = (float)Screen.width / Screen.height;
		if (aspectRatio <= 1) isVertical = true;
		SetScaleIfIpad();
#endif
		State.GetState();
		Transition.SetInit(Init);
		GameSDKAd.Create();
	}

	void Init()
	{
		linePrefBright = Resources.Load("prefabs/lineShape") as GameObject;
		linePrefGenerator = Resources.Load("prefabs/lineShapeGenerator") as GameObject;
		linePrefGeneratorSoft = Resources.Load("prefabs/lineShapeGeneratorSoft") as GameObject;

		pointMatBright = Resources.Load("materials/pointMat") as Material;
		pointMatGenerator = Resources.Load("materials/pointMatGenerator") as Material;
		pointMatGeneratorSoft = Resources.Load("materials/pointMatGeneratorSoft") as Material;

		BtnDifficulty.Init();
		Audio.Init();
	}

	public static void LoadPreviews()
	{
		menuMainSprites = new Sprite[levelAmount + 1];
		for (int i = 1; i <= levelAmount; i++)
		{
			string strLevel = GetStringLevel(i);
			Texture2D texture = Resources.Load("previews/Main/" + strLevel) as Texture2D;
			menuMainSprites[i] = Sprite.Create(texture, new Rect(new Vector2(0, 0), new Vector2(texture.width, texture.height)), new Vector2(0.5f, 0.5f), 100.0f);
		}
	}

	public static void SetScaleIfIpad()
	{
		if (aspectRatio > 0.6f)
		{
			GameObject[] objs = GameObject.FindGameObjectsWithTag("btn");
			Vector3 btnScale = new Vector3(0.7f, 0.7f, 1);
			for (int i = 0; i < objs.Length; i++)
			{
				objs[i].transform.localScale = btnScale;
			}
		}
	}

	public static Color SetRandColor(Color _color, float _value)
	{
		float rand = Random.Range(0f, 1f);
		if (rand > 0.6666f)
			_color.r = _value;
		else if (rand > 0.3333f)
			_color.g = _value;
		else
			_color.b = _value;
		return _color;
	}

	public static Vector3 GetRandomRotationQuaternion()
	{
#if UNITY_2017_2_2
		return new Vector3(Random.Range(-180f, 180f), Random.Range(-180f, 180f), Random.Range(-180f, 180f));
#else
    Vector3 rotation = new Vector3();
    Quaternion q = Random.rotation;
    rotation.x = 2 * q.x * q.z - 2 * q.y * q.w;
    rotation.y = 2 * q.y * q.z + 2 * q.x * q.w;
    rotation.z = 1 - 2 * Mathf.Pow(q.x, 2) - 2 * Mathf.Pow(q.y, 2);

    return rotation;
#endif
	}

	public static float FixDegree(float degree)
	{
		if (degree > 180)
			degree -= 360;
		else if (degree < -180)
			degree += 360;
		return degree;
	}

	public static string GetStringLevel(int _id)
	{
		string strLevel = _id.ToString();
		while (strLevel.Length < 4)
		{
			strLevel = "0" + strLevel;
		}
		return strLevel;
	}

	public static void SetColorByAlpha(ref Color _color, Color _donorColor, int pow)
	{
		float alpha = Mathf.Pow(_color.a, pow);
		float color = 1 - alpha;
		_color.r = _donorColor.r * color + alpha;
		_color.g = _donorColor.g * color + alpha;
		_color.b = _donorColor.b * color + alpha;
	}

	public static void SetTextureColor(Texture2D texture, Texture2D textureDonor, Color color)
	{
		for (int i = 0; i < texture.height; i++)
		{
			for (int j = 0; j < texture.width; j++)
			{
				float alpha, _color;

				Color textureDonorPixel = textureDonor.GetPixel(j, i);

				alpha = Mathf.Pow(textureDonorPixel.a, 8);
				_color = 1 - alpha;
				textureDonorPixel.r = color.r * _color + alpha;
				textureDonorPixel.g = color.g * _color + alpha;
				textureDonorPixel.b = color.b * _color + alpha;

				texture.SetPixel(j, i, textureDonorPixel);
			}
		}
		texture.Apply();
	}

	/// <summary>
	/// Check Android Or Iso Purchasing
	/// </summary>
	public static void CheckPurchasing(System.Action _f)
	{
		_f();
		return;

	}
}
