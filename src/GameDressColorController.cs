/*
 * Tints the selected dressed item by blending between neighbouring entries of colors according to
 * a slider, and remembers each item's slider value by item name. Init must run first to hook the
 * slider's change and press events. UpdateDressColorSlider moves the slider to the stored value
 * without retinting. RemoveUnusedStyleItemColors drops values of items no longer dressed. The
 * renderer is looked up on every use in TallenorDressController's linked renderer table, so an
 * item without an entry there counts as not dressed and is neither tinted nor stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using RenreRia.DressOrganization;


//the colour slider of the dress scene: tints the selected dressed item along colors and keeps
// each dressed item's slider value while it stays dressed
public class GameDressColorController : MonoBehaviour
{
	public UISlider			colorSlider;
	public Color[]			colors;
	public String			colorPropertyName = "_Color";
	
	private static GameDressColorController	mSharedController;
	
	/// <summary>
	/// Slider values in 0..1 keyed by item name; an entry stays until RemoveUnusedStyleItemColors
	/// finds its item undressed.
	/// </summary>
	private Dictionary<String, Single>	mStyleItemColorValues = new Dictionary<String, Single>();
	private Boolean						mIsSlidering;
	/// <summary>
	/// True only while this class sets colorSlider.value itself, so OnColorSliderChanged ignores
	/// that change instead of recording and retinting it.
	/// </summary>
	private Boolean						mIsSliderUpdating;
	
	public static GameDressColorController SharedController
	{
		get { return mSharedController; }
	}
	
	void Awake()
	{
		// The last instance to wake becomes the shared one; OnDestroy clears it only while it
		// still points here.
		mSharedController = this;
	}
	
	void OnDestroy()
	{
		if(mSharedController == this)
		{
			mSharedController = null;
		}
	}
	
	public void Init()
	{
		EventDelegate.Add(colorSlider.onChange, OnColorSliderChanged);
		UIEventListener.Get(colorSlider.gameObject).onPress = OnColorSliderPressed;
	}
	
	public Boolean IsSlideringBlock
	{
		get { return mIsSlidering; }
	}
	
	public TallenorDressIconCategoryItemData ItemData { get; set; }
	
	public void ShowColorSlider(Boolean pIsShowed)
	{
		colorSlider.gameObject.SetActive(pIsShowed);
		if(!pIsShowed)
		{
			mIsSlidering = false;
		}
	}
	
	//puts the slider where the selected item's colour is; false when the item is not dressed
	public Boolean UpdateDressColorSlider()
	{
		if(ItemRenderer == null)
		{
			return false;
		}
		
		Single	tempValue = 0.0f;
		// An item with no stored value puts the slider at 0, the first colour.
		mStyleItemColorValues.TryGetValue(ItemData.itemInfo.name, out tempValue);
		
		mIsSliderUpdating = true;
		colorSlider.value = tempValue;
		mIsSliderUpdating = false;
		return true;
	}
	
	public void RemoveUnusedStyleItemColors()
	{
		TallenorDressController	tempDressController = TallenorDressController.SharedController;
		foreach(String iItemName in new List<String>(mStyleItemColorValues.Keys))
		{
			if(!tempDressController.StyleItemIsDressed(iItemName))
			{
				mStyleItemColorValues.Remove(iItemName);
			}
		}
	}
	
	private SkinnedMeshRenderer ItemRenderer
	{
		get
		{
			SkinnedMeshRenderer	tempRenderer = null;
			if(ItemData != null)
			{
				TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers.TryGetValue(ItemData.itemInfo.name, out tempRenderer);
			}
			return tempRenderer;
		}
	}
	
	private void OnColorSliderChanged()
	{
		SkinnedMeshRenderer	tempRenderer = ItemRenderer;
		if(mIsSliderUpdating || tempRenderer == null || colors == null || colors.Length == 0)
		{
			return;
		}
		
		Single	tempValue = colorSlider.value;
		mStyleItemColorValues[ItemData.itemInfo.name] = tempValue;
		
		// Example with 5 colours: value 0.6 gives pos 2.4 and from 2, so colors[2] and colors[3]
		// blend at 0.4. Value 1 gives pos 4, the next index clamps to 4, and the result is exactly
		// colors[4].
		Single	tempPos = tempValue * (colors.Length - 1);
		Int32	tempFrom = Mathf.Min((Int32)tempPos, colors.Length - 1);
		tempRenderer.material.SetColor(colorPropertyName, Color.Lerp(colors[tempFrom], colors[Mathf.Min(tempFrom + 1, colors.Length - 1)], tempPos - tempFrom));
	}
	
	private void OnColorSliderPressed(GameObject pObject, Boolean pIsPressed)
	{
		// Read through IsSlideringBlock; ShowColorSlider(false) also clears it, since a hidden
		// slider gets no release.
		mIsSlidering = pIsPressed;
	}
}
