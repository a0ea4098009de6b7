using UnityEngine;
using UnityEngine.UI;

public class Fps : MonoBehaviour
{
	private Text fps;
	private float deltaTime = 0.0f;

    // Use this for initialization
    void Start()
    {
		fps = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
		// Exponential moving average with weight 0.1, unaffected by timeScale; at steady 60 FPS it
		// settles near 0.0167.
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
		// Truncated to two decimals: 59.876 shows as 59.87.
		fps.text =( Mathf.Floor(1.0f / deltaTime * 100) / 100.0f).ToString();
    }
}
