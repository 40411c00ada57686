// Stand-in for Mega-Fiers morphs: MegaMorph keeps a percentage per serialized morph channel (the mesh is not deformed)
using System;
using System.Collections.Generic;
using UnityEngine;

public class MegaModifier : MonoBehaviour
{
}

[Serializable]
public class MegaMorphChan
{
	public string mName = "Empty";
	public float Percent = 0f;
}

public class MegaMorphBase : MegaModifier
{
	public List<MegaMorphChan> chanBank = new List<MegaMorphChan>();

	public float GetPercent(int pChannel)
	{
		if (pChannel >= 0 && pChannel < chanBank.Count)
			return chanBank[pChannel].Percent;
		return 0f;
	}

	public void SetPercent(int pChannel, float pPercent)
	{
		if (pChannel >= 0 && pChannel < chanBank.Count)
			chanBank[pChannel].Percent = pPercent;
	}
}

public class MegaMorph : MegaMorphBase
{
}
