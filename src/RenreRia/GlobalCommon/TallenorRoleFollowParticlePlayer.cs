/*
 * Keeps an effect emitter at the horizontal centre of a set of role pivots and plays a randomly
 * chosen particle prefab there. Update moves this object every frame. PlayParticleEffect replaces
 * any running effect, and StopParticleEffect or destroying this object removes it.
 */
using UnityEngine;

using RenreRia.GlobalCommon;

namespace RenreRia.GlobalCommon
{
    [AddComponentMenu("RenreRia/Global Common/Common/Role Follow Particle Player")]
    public class TallenorRoleFollowParticlePlayer : MonoBehaviour
    {
        public Transform[] rolePivotTranses;
        public float emittPosY;

        public GameObject[] particleEffectPrefabObjects;
        private GameObject mCurrPlayingParticleEffectObject;



        private void OnDestroy()
        {
            StopParticleEffect();
        }

        private void Update()
        {
            if (rolePivotTranses == null)
            {
                return;
            }

            if (rolePivotTranses.Length <= 0)
            {
                return;
            }

            // Mean of all pivot positions, with the height replaced by emittPosY. Example: pivots
            // at x 0 and x 4 with emittPosY 1 put the emitter at x 2, y 1.
            var sumPos = Vector3.zero;

            foreach (Transform item in rolePivotTranses)
            {
                sumPos += item.position;
            }

            sumPos /= rolePivotTranses.Length;
            sumPos.y = emittPosY;

            transform.position = sumPos;
        }

        public void PlayParticleEffect()
        {
            if (particleEffectPrefabObjects == null)
            {
                return;
            }

            if (particleEffectPrefabObjects.Length <= 0)
            {
                return;
            }

            // The old effect is removed first, so only one effect is alive at a time.
            StopParticleEffect();
            // The integer Random.Range excludes the upper bound, so any index from 0 to Length-1
            // can come up.
            var index = Random.Range(0, particleEffectPrefabObjects.Length);
            mCurrPlayingParticleEffectObject = TallenorGlobalDefs.AddChild(gameObject, particleEffectPrefabObjects[index]);
            if (mCurrPlayingParticleEffectObject == null)
            {
                return;
            }

            var particles = mCurrPlayingParticleEffectObject.GetComponentsInChildren<ParticleSystem>();
            if (particles == null)
            {
                return;
            }
            
            // Every ParticleSystem under the spawned object is started, including nested ones.
            foreach (ParticleSystem item in particles)
            {
                item.Play();
            }
        }

        public void StopParticleEffect()
        {
            if (mCurrPlayingParticleEffectObject == null)
            {
                return;
            }

            Destroy(mCurrPlayingParticleEffectObject);
            mCurrPlayingParticleEffectObject = null;
        }
    }
}
