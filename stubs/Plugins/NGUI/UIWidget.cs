// Stand-in for NGUI widgets (UIRect, UIWidget, UISprite, UITexture, UILabel, UIAtlas): they keep their state and size, draw nothing
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
}

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIWidget : UIRect
{
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected Material mMat;
	public bool autoResizeBoxCollider = false;

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { SetDimensions(value, mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetDimensions(mWidth, value); }
	}

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	/// <summary>
	/// Here the base widget stores a material, and a texture set on it is silently ignored. NGUI's
	/// UIWidget returns no material and throws NotImplementedException from both setters.
	/// </summary>
	public virtual Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	public virtual Texture mainTexture
	{
		get { return mMat != null ? mMat.mainTexture : null; }
		set { }
	}

	public void SetDimensions(int pWidth, int pHeight)
	{
		mWidth = Math.Max(pWidth, 2);
		mHeight = Math.Max(pHeight, 2);
		if (autoResizeBoxCollider)
			ResizeCollider();
	}

	public void ResizeCollider()
	{
		BoxCollider tBox = GetComponent<BoxCollider>();
		if (tBox == null)
			return;
		tBox.center = Vector3.zero;
		tBox.size = new Vector3(mWidth, mHeight, tBox.size.z);
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 tPos = transform.localPosition;
		transform.localPosition = new Vector3((float)Math.Round(tPos.x), (float)Math.Round(tPos.y), (float)Math.Round(tPos.z));
		Vector3 tScale = transform.localScale;
		transform.localScale = new Vector3(tScale.x < 0f ? -1f : 1f, tScale.y < 0f ? -1f : 1f, 1f);
	}

	protected void SetEvenSize(float pWidth, float pHeight)
	{
		int tWidth = (int)Math.Round(pWidth);
		int tHeight = (int)Math.Round(pHeight);
		SetDimensions(tWidth + (tWidth & 1), tHeight + (tHeight & 1));
	}

	protected virtual void Start()
	{
		if (autoResizeBoxCollider)
			ResizeCollider();
	}

	// world-space corners (bottom-left, top-left, top-right, bottom-right), centre pivot
	public Vector3[] worldCorners
	{
		get
		{
			float tX = mWidth * 0.5f;
			float tY = mHeight * 0.5f;
			return new Vector3[] {
				transform.TransformPoint(new Vector3(-tX, -tY, 0f)), transform.TransformPoint(new Vector3(-tX, tY, 0f)),
				transform.TransformPoint(new Vector3(tX, tY, 0f)), transform.TransformPoint(new Vector3(tX, -tY, 0f)) };
		}
	}
}

public abstract class UIBasicSprite : UIWidget
{
	[SerializeField] protected float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x;
	public int y;
	public int width;
	public int height;
}

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material material;
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	public Material spriteMaterial
	{
		get { return material; }
		set { material = value; }
	}

	public List<UISpriteData> spriteList
	{
		get { return mSprites; }
		set { mSprites = value; }
	}

	public UISpriteData GetSprite(string pName)
	{
		if (string.IsNullOrEmpty(pName))
			return null;
		return mSprites.Find(tSprite => tSprite.name == pName);
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	public override Material material
	{
		get { return mAtlas != null ? mAtlas.spriteMaterial : null; }
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		// This resizes any sprite to its data's width and height, each rounded up to even. NGUI's
		// UISprite also adds the sprite's padding and the atlas pixel size, and leaves tiled and
		// bordered sliced sprites at their size.
		UISpriteData tData = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (tData != null)
			SetEvenSize(tData.width, tData.height);
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] Texture mTexture;
	[SerializeField] Shader mShader;

	public override Texture mainTexture
	{
		get { return mTexture != null ? mTexture : base.mainTexture; }
		set { mTexture = value; }
	}

	public Shader shader
	{
		get { return mShader; }
		set { mShader = value; }
	}

	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; }
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tTex = mainTexture;
		if (tTex != null)
			SetEvenSize(tTex.width * mRect.width, tTex.height * mRect.height);
	}
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}
