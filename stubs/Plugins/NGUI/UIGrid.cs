// Stand-in for NGUI UIGrid and UIRoot: the grid lays its children out in cells; the root scales the interface to its active height
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UIGrid places its children in cells of cellWidth by cellHeight, wrapping after maxPerLine when
/// that is positive. It does this on Start, and once more on the Update after repositionNow is set,
/// then disables itself. UIRoot scales itself to 2 divided by its active height.
/// </summary>
public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = false;

	// as in NGUI: lays out on Start, and again on the next Update once set
	public bool repositionNow
	{
		set
		{
			if (value)
				enabled = true;
		}
	}

	protected virtual void Start()
	{
		Reposition();
		enabled = false;
	}

	protected virtual void Update()
	{
		Reposition();
		enabled = false;
	}

	public List<Transform> GetChildList()
	{
		List<Transform> tList = new List<Transform>();
		foreach (Transform tChild in transform)
		{
			if (!hideInactive || tChild.gameObject.activeSelf)
				tList.Add(tChild);
		}
		if (sorting == Sorting.Alphabetic)
			tList.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal)
			tList.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical)
			tList.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		return tList;
	}

	public void Reposition()
	{
		int x = 0;
		int y = 0;
		foreach (Transform tChild in GetChildList())
		{
			float tDepth = tChild.localPosition.z;
			tChild.localPosition = arrangement == Arrangement.Horizontal ?
				new Vector3(cellWidth * x, -cellHeight * y, tDepth) : new Vector3(cellWidth * y, -cellHeight * x, tDepth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UIRoot : MonoBehaviour
{
	public enum Scaling { PixelPerfect, FixedSize, FixedSizeOnMobiles }

	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	// a desktop: FixedSizeOnMobiles behaves as PixelPerfect
	public int activeHeight
	{
		get
		{
			if (scalingStyle == Scaling.FixedSize)
				return manualHeight;
			return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
		}
	}

	void Start()
	{
		UpdateScale();
	}

	void Update()
	{
		UpdateScale();
	}

	public void UpdateScale()
	{
		float tSize = 2f / activeHeight;
		if (transform.localScale != new Vector3(tSize, tSize, tSize))
			transform.localScale = new Vector3(tSize, tSize, tSize);
	}
}
