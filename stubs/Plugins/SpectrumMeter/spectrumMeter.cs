// Stand-in for the audio spectrum meter asset: each frame reads its AudioSource's output samples and keeps the level (draws nothing)
using UnityEngine;

public class spectrumMeter : MonoBehaviour
{
	public AudioSource audioSource;
	public int sampleCount = 256;
	public float level;

	float[] mSamples;

	void Update()
	{
		if (audioSource == null || !audioSource.isPlaying)
		{
			level = 0f;
			return;
		}
		if (mSamples == null || mSamples.Length != sampleCount)
			mSamples = new float[sampleCount];
		audioSource.GetOutputData(mSamples, 0);
		float tSum = 0f;
		foreach (float tSample in mSamples)
			tSum += tSample * tSample;
		level = Mathf.Sqrt(tSum / mSamples.Length);
	}
}
