/// <summary>
/// Holds, for one scene id, the name of its manager in Resources and whether the scene loads
/// additively, which defaults to false.
/// </summary>
internal class GameSceneData
{
	public GameSceneId sceneId;
	public string managerNameInResources;
	public bool isAdditive;
	public GameSceneData(GameSceneId pSceneId, string pManagerName, bool pIsAdditive = false)
	{
		sceneId = pSceneId;
		managerNameInResources = pManagerName;
		isAdditive = pIsAdditive;
	}
}

/// <summary>
/// Names a transition resource with its in, idle and out animation names.
/// </summary>
internal class GameTransitionData
{
	public string nameInResources;
	public string inAnimationName;
	public string idleAnimationName;
	public string outAnimationName;
	public GameTransitionData(string pName, string pInAnim, string pIdleAnim, string pOutAnim)
	{
		nameInResources = pName;
		inAnimationName = pInAnim;
		idleAnimationName = pIdleAnim;
		outAnimationName = pOutAnim;
	}
}
