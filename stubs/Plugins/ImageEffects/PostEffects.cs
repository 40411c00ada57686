// Stand-in for Unity Standard Assets image effects: camera post effects as components that keep their settings (nothing is rendered)
using UnityEngine;

public class PostEffectsBase : MonoBehaviour
{
}

public class AntialiasingAsPostEffect : PostEffectsBase
{
	public enum AAMode { FXAA2, FXAA3Console, FXAA1PresetA, FXAA1PresetB, NFAA, SSAA, DLAA }

	public AAMode mode = AAMode.FXAA3Console;
}
