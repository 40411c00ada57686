/*
 * Swaps the AudioClip on this object's AudioSource for one loaded from Resources by path, and
 * plays it only when music is on. The previous clip is unloaded first; clean releases the current
 * clip without loading a new one. Both methods require an AudioSource on the same GameObject.
 */
using UnityEngine;

public class GameUIAnimationScound : MonoBehaviour {
	

	void Start () {
	
	}
	
	void Update () {
	
	}
	
	private void playAniSound(string pCurAudioName)
	{
		// Unloading before the load keeps the old and new clips from being in memory together.
		if(gameObject.GetComponent<AudioSource>().clip != null)
		{
			Resources.UnloadAsset(gameObject.GetComponent<AudioSource>().clip);
			gameObject.GetComponent<AudioSource>().clip = null;
		}		
		AudioClip newclip = Resources.Load(pCurAudioName, typeof(AudioClip)) as AudioClip;
		if(newclip != null)
		{
			gameObject.GetComponent<AudioSource>().clip = newclip;
			
			if(GameMainController.SharedController.MusicIsOn)
			{							
				gameObject.GetComponent<AudioSource>().Play();
			}
		}
				
		if(GameMainController.SharedController.MusicIsOn)
		{
			gameObject.GetComponent<AudioSource>().Play();
		}
	}
	
	private void clean()
	{
		if(gameObject.GetComponent<AudioSource>().clip != null)
		{
			Resources.UnloadAsset(gameObject.GetComponent<AudioSource>().clip);
			gameObject.GetComponent<AudioSource>().clip = null;
		}
	}
}
