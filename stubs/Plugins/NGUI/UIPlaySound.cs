// Stand-in for NGUI UIPlaySound: plays its clip through NGUITools.PlaySound when clicked/pressed, if enabled
using UnityEngine;

public class UIPlaySound : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, Custom }

	public AudioClip audioClip;
	public Trigger trigger = Trigger.OnClick;
	public float volume = 1f;
	public float pitch = 1f;

	void OnPress(bool pIsPressed)
	{
		if (enabled && (pIsPressed ? trigger == Trigger.OnPress : trigger == Trigger.OnRelease))
			Play();
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
			Play();
	}

	public void Play()
	{
		NGUITools.PlaySound(audioClip, volume, pitch);
	}
}
