/*
 * Data for one idle animation: the clip name in the role's Animation component, and optional audio
 * given as a Resources path with a loop flag. Every value is set in a constructor and read-only
 * afterwards.
 */
namespace RenreRia.GlobalCommon
{
	public class TallenorRoleIdleAnimAudioData
	{
		public TallenorRoleIdleAnimAudioData(string pAudioResourceName, bool pAudioIsLoop)
		{
			AudioResourceName = pAudioResourceName;
			AudioIsLoop = pAudioIsLoop;
		}

		public string AudioResourceName { get; private set; }

		public bool AudioIsLoop { get; private set; }
	}

	public class TallenorRoleIdleAnimData
	{
		public TallenorRoleIdleAnimData(string pAnimName, TallenorRoleIdleAnimAudioData pAnimAudioData = null)
		{
			AnimName = pAnimName;
			AnimAudioData = pAnimAudioData;
		}

		public string AnimName { get; private set; }

		public TallenorRoleIdleAnimAudioData AnimAudioData { get; private set; }
	}
}
