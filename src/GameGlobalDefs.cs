/*
 * Static helpers that play and stop audio clips on objects, drive the scene character's legacy
 * Animation component, and decide whether the store may be entered. The static constructor runs on
 * first use and caches the character transforms from GameMainController.SharedController. It also
 * makes sure the character carries a TallenorRoleIdleAnimationPlayer. The animation helpers pause
 * that idle player while a chosen clip runs, and the one-shot helper can hand control back to it
 * afterwards. Audio clips are loaded by name from Resources, and the music setting gates most play
 * and stop calls.
 */
using RenreRia.GlobalCommon;
using System;
using System.Collections;
using UnityEngine;

public class GameGlobalDefs : TallenorGlobalDefs
{
    private static Transform mCharacterRootTrans = null;
    private static Transform mCharacterTrans = null;
    private static TallenorRoleIdleAnimationPlayer mCharacterAnimationPlayer = null;

    /// <summary>
    /// Runs once, before any static member is first used, so the scene character must already exist
    /// on the shared controller by then; the animation methods below dereference mCharacterTrans
    /// without checking it. An existing idle player component is reused, and one is added only when
    /// none is found.
    /// </summary>
    static GameGlobalDefs()
    {
        if (mCharacterRootTrans == null)
        {
            mCharacterRootTrans = GameMainController.SharedController.SceneCharacterRootTrans;
        }

        if (mCharacterTrans == null)
        {
            mCharacterTrans = GameMainController.SharedController.SceneCharacterTrans;
        }

        if (mCharacterAnimationPlayer == null && mCharacterTrans != null)
        {
            mCharacterAnimationPlayer = mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
            if (mCharacterAnimationPlayer == null)
            {
                mCharacterAnimationPlayer = mCharacterTrans.gameObject.AddComponent<TallenorRoleIdleAnimationPlayer>();
            }
        }
    }

    /// <summary>
    /// Does nothing when music is off or the object has no AudioSource; otherwise it replays
    /// whatever clip is already assigned.
    /// </summary>
    public static void PlayAudioSource(GameObject pObject)
    {
        if (TallenorGlobalDefs.Settings_MusicIsOn == false)
        {
            return;
        }

        if (pObject.GetComponent<AudioSource>() != null)
        {
            pObject.GetComponent<AudioSource>().Play();
        }
    }

    public static void PlayAudioSource(GameObject pObject, string pAudioName, bool pLoop)
    {
        // A missing AudioSource is added with playOnAwake turned off, even when music is off, so
        // it stays silent until a clip is played explicitly.
        AudioSource xAudioSource = pObject.GetComponent<AudioSource>();
        if (xAudioSource == null)
        {
            xAudioSource = pObject.AddComponent<AudioSource>();
            xAudioSource.playOnAwake = false;
        }
        PlayAudioSource(xAudioSource, pAudioName, pLoop);
    }

    public static void PlayAudioSource(AudioSource pAudioSource, string pAudioName, bool pLoop)
    {
        if (TallenorGlobalDefs.Settings_MusicIsOn == false)
        {
            return;
        }

        if (string.IsNullOrEmpty(pAudioName))
        {
            return;
        }

        if (pAudioSource == null || pAudioSource.enabled == false)
        {
            return;
        }

        // When the requested clip is already assigned, a looping source asked to loop again
        // returns at once. A looping source asked not to loop has looping switched off, and a
        // non-looping source asked to loop starts looping. In both of those cases execution
        // continues to the load below.
        if (pAudioSource.clip != null && pAudioSource.clip.name == pAudioName)
        {
            if (pAudioSource.loop == true)
            {
                if (pLoop == true)
                {
                    return;
                }
            }

            if (pAudioSource.loop == true)
            {
                pAudioSource.loop = false;
            }
            else if (pLoop == true)
            {
                pAudioSource.loop = true;
                if (pAudioSource.isPlaying == false)
                {
                    pAudioSource.Play();
                }
            }
        }

        // The name is a path under a Resources folder; a missing clip is logged and nothing plays.
        AudioClip xAudioClip = Resources.Load(pAudioName, typeof(AudioClip)) as AudioClip;
        if (xAudioClip == null)
        {
            Debug.LogError(pAudioName + " is missed.");
            return;
        }

        // Looped sounds replace the source's clip, so they can later be matched by name and
        // stopped; one-shot sounds leave the assigned clip and loop flag unchanged.
        if (pLoop == true)
        {
            pAudioSource.clip = xAudioClip;
            pAudioSource.loop = pLoop;
            pAudioSource.Play();
        }
        else
        {
            pAudioSource.PlayOneShot(xAudioClip);
        }
    }

    public static void StopAudioSource(GameObject pObject)
    {
        if (TallenorGlobalDefs.Settings_MusicIsOn == false)
        {
            return;
        }

        if (pObject.GetComponent<AudioSource>() != null)
        {
            pObject.GetComponent<AudioSource>().Stop();
        }
    }

    public static void StopAudioSource(GameObject pObject, string pAudioName)
    {
        AudioSource xAudioSource = pObject.GetComponent<AudioSource>();
        if (xAudioSource == null)
        {
            return;
        }

        if (xAudioSource.isPlaying == false)
        {
            return;
        }

        GameGlobalDefs.StopAudioSource(xAudioSource, pAudioName);
    }

    public static void StopAudioSource(AudioSource pAudioSource, string pAudioName)
    {
        if (pAudioSource == null)
        {
            return;
        }

        if (pAudioSource.isPlaying == false)
        {
            return;
        }

        if (string.IsNullOrEmpty(pAudioName))
        {
            return;
        }

        // Nothing happens unless the assigned clip's name matches. On a match the clip is also
        // unloaded and the field cleared, so the next looped play loads it again.
        if (pAudioSource.clip != null && pAudioSource.clip.name == pAudioName)
        {
            pAudioSource.Stop();
            Resources.UnloadAsset(pAudioSource.clip);
            pAudioSource.clip = null;
        }
    }

    /// <summary>
    /// Coroutine that does nothing, and does not call pAction, if the clip is already playing.
    /// Otherwise it stops and disables the idle player, plays the clip at pAnimSpeed and waits for
    /// the scaled clip length. It then optionally re-enables and switches the idle player before
    /// invoking pAction.
    /// </summary>
    public static IEnumerator PlayCharacterAnimationOnce(TallenorRoleIdleAnimData pAnimData, float pAnimSpeed = 1f, bool pSwitchAnim = true, Action pAction = null)
    {
        if (mCharacterTrans.gameObject.GetComponent<Animation>().IsPlaying(pAnimData.AnimName) == false)
        {
            mCharacterAnimationPlayer.StopAnimation();
            mCharacterAnimationPlayer.enabled = false;

            if (pAnimData.AnimAudioData != null)
            {
                GameGlobalDefs.PlayAudioSource(mCharacterTrans.gameObject, pAnimData.AnimAudioData.AudioResourceName, pAnimData.AnimAudioData.AudioIsLoop);
            }

            mCharacterTrans.GetComponent<Animation>()[pAnimData.AnimName].speed = pAnimSpeed;
            mCharacterTrans.gameObject.GetComponent<Animation>().Play(pAnimData.AnimName);

            float xAnimLength = GameGlobalDefs.CalcAnimationClipLength(pAnimData, pAnimSpeed);
            yield return new WaitForSeconds(xAnimLength);

            if (pSwitchAnim == true)
            {
                mCharacterAnimationPlayer.enabled = true;
                mCharacterAnimationPlayer.SwitchAnimation(true);
            }

            if (pAction != null)
            {
                pAction();
            }
        }
    }

    /// <summary>
    /// Unlike the one-shot version, this leaves the idle player disabled, so the loop keeps running
    /// until some other call restores it.
    /// </summary>
    public static void PlayCharacterAnimationLoop(TallenorRoleIdleAnimData pAnimData, float pAnimSpeed = 1f)
    {
        if (mCharacterTrans.gameObject.GetComponent<Animation>().IsPlaying(pAnimData.AnimName) == true)
        {
            return;
        }

        mCharacterAnimationPlayer.StopAnimation();
        mCharacterAnimationPlayer.enabled = false;

        if (pAnimData.AnimAudioData != null)
        {
            GameGlobalDefs.PlayAudioSource(mCharacterTrans.gameObject, pAnimData.AnimAudioData.AudioResourceName, pAnimData.AnimAudioData.AudioIsLoop);
        }

        AnimationClip xAnimClip = mCharacterTrans.GetComponent<Animation>().GetClip(pAnimData.AnimName);
        // The wrap mode is set on the clip itself, so later plays of the same clip loop as well.
        xAnimClip.wrapMode = WrapMode.Loop;
        mCharacterTrans.GetComponent<Animation>()[pAnimData.AnimName].speed = pAnimSpeed;
        mCharacterTrans.GetComponent<Animation>().CrossFade(pAnimData.AnimName);
    }

    /// <summary>
    /// Gives the clip's duration at the given speed: a 3-second clip takes 2 seconds at speed 1.5
    /// and 6 seconds at 0.5. Null data or an unknown clip name yields 0.
    /// </summary>
    public static float CalcAnimationClipLength(TallenorRoleIdleAnimData pAnimData, float pAnimSpeed = 1f)
    {
        if (pAnimData == null)
        {
            return 0f;
        }

        AnimationClip xAnimClip = mCharacterTrans.GetComponent<Animation>().GetClip(pAnimData.AnimName);
        if (xAnimClip == null)
        {
            return 0f;
        }

        return xAnimClip.length / pAnimSpeed;
    }

    /// <summary>
    /// Coroutine that reports through pAction whether the store may be entered. If StoreKit is
    /// unsupported, it shows an alert and reports false. Otherwise, when the parental gate is
    /// disabled or passed, it refreshes the product info if needed and reports true.
    /// </summary>
    public static IEnumerator CheckStoreLimit(Action<bool> pAction)
    {
        bool canEntered = false;

        GamePluginManager pluginManager = GamePluginManager.ShareManager;
        if (pluginManager.StoreKitIsSupported == false)
        {
            yield return GameMainController.SharedController.StartCoroutine(pluginManager.AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_store_not_supported"), Localization.Get("txt_prompt_button_ok")));
        }
        else
        {
            bool isVerifyed = !pluginManager.IsParentalGateEnabled;
            if (isVerifyed == false)
            {
                // The check below reads whatever value the gate's callback has stored by the time
                // the gate coroutine finishes.
                yield return GameMainController.SharedController.StartCoroutine(pluginManager.ShowParentalGate((bool pIsverified) =>
                    {
                        isVerifyed = pIsverified;
                    }));
            }

            if (isVerifyed)
            {
                if (pluginManager.StoreProductInfoIsUpdated == false)
                {
                    yield return GameMainController.SharedController.StartCoroutine(pluginManager.StoreKitUpdateProductInfos());
                }
                canEntered = true;
            }
        }

        if (pAction != null)
        {
            pAction(canEntered);
        }
    }
}
