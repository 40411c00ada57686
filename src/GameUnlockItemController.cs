/*
 * Plays a rewarded video ad and, if the ad reports success, shows a short particle unlock effect
 * parented to this object. The ad result goes to the optional callback whether it is true or
 * false, so the caller decides what to unlock. Any particle system already found under this object
 * is stopped and destroyed before a new effect is spawned from the prefab.
 */
using UnityEngine;
using System.Collections;

using RenreRia.GlobalCommon;

public class GameUnlockItemController : MonoBehaviour
{
    // 解锁特效
    public GameObject unlockEffectObjectPrefab;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public IEnumerator ShowRewardAdsUnlockItem(System.Action<bool> pAction = null)
    {
        // 播放广告视频
        yield return StartCoroutine(TallenorAdRewardController.SharedController.PlayRewardVideo((bool pResult) =>
        {
            // The effect coroutine is started without waiting, so the callback runs right away
            // while the effect is still playing.
            if (pResult)
            {
                StartCoroutine(ShowUnlockEffect());
            }

            if (pAction != null)
            {
                pAction(pResult);
            }
        }));
    }


    IEnumerator ShowUnlockEffect()
    {
        if (unlockEffectObjectPrefab == null)
        {
            Debug.LogWarning("GameUnlockStyleItemController->DressShowUnlockEffect: dress unlock effect prefab is null, " +
                             "will not show any effect.");
            yield break;
        }

        // 先销毁旧的特效
        ParticleSystem oldParticleSystem = gameObject.GetComponentInChildren<ParticleSystem>();
        // Removing the previous effect keeps repeated unlocks from stacking particles or sounds.
        if (oldParticleSystem != null)
        {
            oldParticleSystem.Stop();
            if (oldParticleSystem.GetComponent<AudioSource>() != null)
            {
                oldParticleSystem.GetComponent<AudioSource>().Stop();
            }
            Destroy(oldParticleSystem.gameObject);
        }

        // 新解锁特效
        GameObject unlockEffectObject = Instantiate (unlockEffectObjectPrefab);
        if (unlockEffectObject != null)
        {
            // A zero local position, identity rotation and unit scale put the effect at this
            // object's origin.
            unlockEffectObject.transform.parent = transform;
            unlockEffectObject.transform.localPosition = Vector3.zero;
            unlockEffectObject.transform.localRotation = Quaternion.identity;
            unlockEffectObject.transform.localScale = Vector3.one;
        }

        // 再播放特效
        ParticleSystem particleSystem = unlockEffectObject.GetComponentInChildren<ParticleSystem>();
        // If the prefab has no particle system, the spawned instance stays under this object.
        if (particleSystem == null)
        {
            Debug.LogWarning("GameUnlockStyleItemController->DressShowUnlockEffect: unlock effect object not be set, " +
                             "will not show any effect.");
            yield break;
        }

        // The effect's sound plays only when music is on.
        if (GameMainController.SharedController.MusicIsOn &&
            particleSystem.GetComponent<AudioSource>() != null)
        {
            particleSystem.GetComponent<AudioSource>().Play();
        }
        particleSystem.Play();
        // The effect plays for two seconds, then its particles and sound are stopped.
        yield return new WaitForSeconds(2.0f); // duration hard coded
        particleSystem.Stop();
        if (particleSystem.GetComponent<AudioSource>() != null)
        {
            particleSystem.GetComponent<AudioSource>().Stop();
        }
        // Destroys the particle system's own GameObject, which is the whole instance only when the
        // system sits on the prefab's root.
        Destroy(particleSystem.gameObject);
    }
}
