/*
 * Animates a VU-meter needle from an AudioSource's output. Every sampling interval, Update reads
 * both channels' output samples, combines them per meterChannel and converts the result to a
 * target angle with getVolume. Every frame, setNeedleAngle rotates the needle toward that angle
 * and, at most every ledOnSeconds, switches the peak LED material.
 */
using UnityEngine;

public class vintageDial : MonoBehaviour
{

	
	

	public AudioSource audioSource;
	private const int NUM_SAMPLES = 1024;
	private float ledTime = 0;
	private float[] frames0 = new float[NUM_SAMPLES];
	private float[] frames1 = new float[NUM_SAMPLES];
	public enum channel {left=0,rigth=1,both=2};
	public channel meterChannel = channel.both;
	private float minDb = -10; 
	private float maxDb = 18;
	private float totalAngle = 110;
	private float refValue = 0.1f;
	private	float desiredAngle = 0;
	public float upSpeed = 15;
	public float downSpeed = 9;
	
	private float ledOnSeconds = 0.1f;
	private float timeSample = 0;
	private float sampleMilliseconds = 0.05f;
	
	public bool showPeakLed = true;
	public	float peakAngle = 30;
	public Material materialLedOff;
	public Material materialLedOn;
	
	public GameObject needle;
	public GameObject peakLed;
	
	
	void Start () 
	{
		timeSample = Time.time;
		ledTime = Time.time;
	}
	
	
	void Update () 
	{
		if(showPeakLed && !peakLed.GetComponent<Renderer>().enabled)
			peakLed.GetComponent<Renderer>().enabled = true;
		
		if(!showPeakLed && peakLed.GetComponent<Renderer>().enabled)
			peakLed.GetComponent<Renderer>().enabled = false;
		
		// Compared with Time.time, which is in seconds, so a fresh reading is taken about every
		// 0.05 s.
		if(Time.time - timeSample > sampleMilliseconds)
		{
			audioSource.GetOutputData(frames0, 0); // left chan 0, right chan = 1;
			audioSource.GetOutputData(frames1, 1); // left chan 0, right chan = 1; 
			if(meterChannel == channel.both)
			{
				for (int i = 0; i < frames0.Length; i++)
				{
					frames0[i] += frames1[i];
				}
				desiredAngle = getVolume(frames0);
			}
			// Single-channel modes double that channel's samples before measuring.
			if(meterChannel == channel.left)
			{
				for (int i = 0; i < frames0.Length; i++)
				{
					frames0[i] += frames0[i];
				}
				desiredAngle = getVolume(frames0);
			}
			if(meterChannel == channel.rigth)
			{
				for (int i = 0; i < frames0.Length; i++)
				{
					frames1[i] += frames1[i];
				}
				desiredAngle = getVolume(frames1);
			}
			timeSample = Time.time;
		}
		setNeedleAngle();
	}
	
	void setNeedleAngle()
	{
		Debug.Log("Angle " + needle.transform.eulerAngles.z + " Desired " + desiredAngle);
		if(showPeakLed && Time.time - ledTime > ledOnSeconds)
		{
			// DeltaAngle maps the needle's 0–360 z angle to -180..180, so tilts left of zero read
			// as negative.
			if(Mathf.DeltaAngle(0, needle.transform.eulerAngles.z) > peakAngle)
			{
				peakLed.GetComponent<Renderer>().material = materialLedOn;
			}
			else
			{
				peakLed.GetComponent<Renderer>().material = materialLedOff;
			}
			ledTime = Time.time;	
		}
		
		Quaternion before = needle.transform.rotation;
		Quaternion after = Quaternion.Euler(needle.transform.eulerAngles.x, needle.transform.eulerAngles.y, desiredAngle);
		float upDownSpeed = downSpeed;
		// Rising toward a higher target uses upSpeed and falling uses downSpeed; Lerp moves a
		// deltaTime*speed fraction of the gap per frame.
		if(Mathf.DeltaAngle(0, needle.transform.eulerAngles.z) < desiredAngle)
			upDownSpeed = upSpeed;
		needle.transform.rotation = Quaternion.Lerp ( before, after, Time.deltaTime*upDownSpeed ) ;
	}
	
	
	
	float getVolume( float[] data )
	{
	    float a = 0;
	    // iterate through the data array using a for statement.
	    for ( int i = 0; i < data.Length; i++ )
	    {
	        // apply the equation a = a + (data^2)/2
	        a += data [i] * data [i]/2;
	    }
	    // rms = square root of average
	    float rms = Mathf.Sqrt( a/data.Length ) ;
	    // get the Db value of the RMS
	    float dbValue = 20*Mathf.Log10( rms / refValue ) ;
	    // clamp it to { minDb ; maxDb}
	    if ( dbValue < minDb ) 
			dbValue = minDb;
	    // Silence gives Log10(0), negative infinity, which the lower clamp turns into minDb.
	    if ( dbValue > maxDb ) 
			dbValue = maxDb; 
		
		dbValue -= minDb;
		// Clamped dB is shifted to 0..28, spread over 110 degrees, then centered by subtracting
		// 55, giving -55..55. Example: rms 0.1 gives 0 dB, 10 after the shift, 110*10/28 ≈ 39.3,
		// so about -15.7 degrees.
		float angle = totalAngle * dbValue / (maxDb - minDb);
		angle -= 55;
	    return angle;
	}
}
