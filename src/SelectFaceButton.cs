/*
 * Switches a background texture between a selected and an unselected image when Selected is set.
 */
using UnityEngine;

public class SelectFaceButton : MonoBehaviour
{
	public GameSelectFaceType gameSelectFaceType;
	public Texture2D unSelectBgTexture;
	public Texture2D selectBgTexture;
	public UITexture bgUiTexture;
	
	private bool mSelected;
	
	// Use this for initialization
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		
	}
	
	public bool Selected
	{
		get{ return mSelected; }
		set{
			mSelected = value;
			if (bgUiTexture != null) {
				// With no background texture assigned, only the flag is stored.
				bgUiTexture.mainTexture = mSelected? selectBgTexture : unSelectBgTexture;
			}
		}
	}
}
