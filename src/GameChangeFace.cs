/*
 * Start hooks the slider's change event and applies the current value once, so the character
 * matches the slider from the start. Each change stores the value in the shared record's slider
 * array at this index. It then either picks a color along the colors array or drives a pair of
 * morph channels on a dressed renderer found by category. Renderers come from the dress
 * controller's dressed renderers; when none matches, only the stored value changes.
 */
using System;
using UnityEngine;
using RenreRia.DressOrganization;

// On a role slider: its value changes the character, as GameFaceController lays out a face mode:
// index 0 hair color, 1 skin color (along colors), 2-10 a pair of face morph channels (0.5 = neither).
public class GameChangeFace : MonoBehaviour
{
	public int index;
	public Color[] colors;

	private UISlider mSlider;

	void Start()
	{
		mSlider = GetComponent<UISlider>();
		EventDelegate.Add(mSlider.onChange, OnSliderChange);
		OnSliderChange();
	}

	void OnSliderChange()
	{
		float tValue = mSlider.value;
		GameData.SharedData.mUisliderValue[index] = tValue;

		if (index <= 1)
		{
			if (colors == null || colors.Length == 0)
			{
				return;
			}
			// Position along the colors: with 3 colors and value 0.75, tPos is 1.5, so colors[1]
			// and colors[2] are blended halfway. At value 1 both indexes clamp to the last color.
			float tPos = tValue * (colors.Length - 1);
			int tFrom = Mathf.Min((int)tPos, colors.Length - 1);
			Color tColor = Color.Lerp(colors[tFrom], colors[Mathf.Min(tFrom + 1, colors.Length - 1)], tPos - tFrom);
			if (index == 0)
			{
				SetColor(FindRenderer("hair"), tColor, "_Graycolor");
			}
			else
			{
				SetColor(FindRenderer("face"), tColor, null);
				SetColor(FindRenderer("body"), tColor, null);
			}
			return;
		}

		// the inverse of GameFaceController.GetProgressBarValue
		float tFirst = tValue < 0.5f ? (0.5f - tValue) * 200f : 0f;
		float tSecond = tValue < 0.5f ? 0f : tValue * 200f - 100f;
		// Index 2 drives channels 0 and 1, and index 10 drives channels 16 and 17. For example,
		// value 0.2 sets 60 and 0, and value 0.8 sets 0 and 60.
		SetMorph(FindRenderer("face"), (index - 2) * 2, tFirst, tSecond);
		if (index == 3 || index == 4)
		{
			// Indexes 3 and 4 also drive channels 0-1 and 2-3 on the eye color and eyelash
			// renderers.
			SetMorph(FindRenderer("eyecolor"), (index - 3) * 2, tFirst, tSecond);
			SetMorph(FindRenderer("eyelash"), (index - 3) * 2, tFirst, tSecond);
		}
	}

	private void SetColor(SkinnedMeshRenderer pRenderer, Color pColor, string pProperty)
	{
		if (pRenderer == null)
		{
			return;
		}
		// Keeps the material's own alpha, so only the hue changes.
		pColor.a = pRenderer.material.color.a;
		if (pProperty == null)
		{
			pRenderer.material.color = pColor;
		}
		else
		{
			pRenderer.material.SetColor(pProperty, pColor);
		}
	}

	private void SetMorph(SkinnedMeshRenderer pRenderer, int pChannel, float pFirst, float pSecond)
	{
		MegaMorph tMorph = pRenderer != null ? pRenderer.GetComponent<MegaMorph>() : null;
		if (tMorph != null)
		{
			tMorph.SetPercent(pChannel, pFirst);
			tMorph.SetPercent(pChannel + 1, pSecond);
		}
	}

	private SkinnedMeshRenderer FindRenderer(string pCategory)
	{
		TallenorDressController tDressController = TallenorDressController.SharedController;
		if (tDressController == null || tDressController.mDressedSytleItemLinkedRenderers == null)
		{
			return null;
		}

		foreach (SkinnedMeshRenderer tRenderer in tDressController.mDressedSytleItemLinkedRenderers.Values)
		{
			if (tRenderer == null)
			{
				continue;
			}
			TallenorDressStyleCategoryItemData tData = tDressController.GetDressStyleCategoryItemData(tRenderer.gameObject);
			// Returns the first dressed renderer whose style category matches, ignoring case.
			if (tData != null && tData.StyleItemInfo.category.Equals(pCategory, StringComparison.OrdinalIgnoreCase))
			{
				return tRenderer;
			}
		}
		return null;
	}
}
