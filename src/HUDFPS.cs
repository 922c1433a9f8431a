using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	public UILabel Label;
	public float updateInterval = 0.5f;

	private float accum; // FPS accumulated over the interval
	private int frames; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	
	void Start ()
	{
		timeleft = updateInterval;
	}
	
	void Update ()
	{
		timeleft -= Time.deltaTime;
		// Averages per-frame rates instead of dividing frames by time. Frames of 0.02, 0.02 and
		// 0.04 seconds give 41.67, not 37.5.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// display two fractional digits (f2 format)
			float fps = accum/frames;
			string format = System.String.Format("{0:F2} FPS",fps);
			Label.text = format;
			
			if(fps < 10)
				Label.color = Color.red;
			else if (fps < 30)
				Label.color = Color.yellow;
			else
				Label.color = Color.green;

			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
