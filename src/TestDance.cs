/*
 * Test harness for a dance scene. Start finds the score labels and the two button objects,
 * subscribes to score events and loads dance timing data from a local JSON file. After the data
 * arrives, each frame's coroutine shows the button groups whose ShowTime equals a counter and then
 * advances the counter. As a result, ShowTime is counted in frames.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using RenreRia.EmbeddedAdvertising;

/// <summary>
/// For test
/// </summary>
public class TestDance : MonoBehaviour
{
	private TallenorDanceButtonIndexData mDanceIndexData;
	/// <summary>
	/// Advances once per coroutine run that finds loaded data, so it stays at 0 until loading
	/// succeeds.
	/// </summary>
	private int mCurDanceTime = 0;
	
	private GameObject mDanceClick;
	private GameObject mDanceDoubleClick;
	
	private Transform mUIRootTrans;
	
	private float mTallenorScore = 0;
	private float mDancer1Score = 0;
	private float mDancer2Score = 0;
	
	private UILabel mTallenorScoreLabel;
	private UILabel mDancer1ScoreLabel;
	private UILabel mDancer2ScoreLabel;
	
	// Use this for initialization
	void Start()
	{
		mUIRootTrans = GameObject.FindWithTag("UI_Root").transform;
		
		mTallenorScoreLabel = GameObject.Find("Label - Tallenor - Score").GetComponent<UILabel>();
		mDancer1ScoreLabel = GameObject.Find("Label - Dancer1 - Score").GetComponent<UILabel>();
		mDancer2ScoreLabel = GameObject.Find("Label - Dancer2 - Score").GetComponent<UILabel>();
		
		mTallenorScoreLabel.text = mTallenorScore.ToString();
		mDancer1ScoreLabel.text = mDancer1Score.ToString();
		mDancer2ScoreLabel.text = mDancer2Score.ToString();
		
		mDanceClick = GameObject.FindWithTag("DanceClick");
		mDanceDoubleClick = GameObject.FindWithTag("DanceDoubleClick");
		// The event is static, so the handler is removed in OnDestroy to stop a destroyed instance
		// from receiving scores.
		DanceSceneButton.sendScore += addScore;
		
		mDanceClick.SetActive(false);
		mDanceDoubleClick.SetActive(false);
		
		TallenorDanceDataManager tDanceDataManager = new TallenorDanceDataManager();
		
		string tCurDataPath = Application.dataPath;
		string tModelInfoPath = tCurDataPath.Substring(0, tCurDataPath.LastIndexOf("/") + 1);
		string tDanceDataPath = "file://"+tModelInfoPath + "Assets/RenreRia/EmbeddedAdvertising/Test/dance.json";
		
		StartCoroutine(tDanceDataManager.DownloadDanceData(tDanceDataPath, DanceDataDownloadFinished));	
		
	}

	// Update is called once per frame
	void Update()
	{
		// Starts one new coroutine every frame, and each one advances the counter by at most one
		// step.
		StartCoroutine(DanceTimeShowButton());
	}
	
	void OnDestroy()
	{
		DanceSceneButton.sendScore -= addScore;
	}
	
	private void addScore(int pScore){
		mTallenorScore += pScore;
		
		mTallenorScoreLabel.text = mTallenorScore.ToString();
		// The other dancers score the same points plus random noise, floored at zero. For example,
		// pScore = 1 with noise −1.5 adds 0 rather than −0.5. Dancer 2's noise is capped at +1
		// instead of +2.
		mDancer1Score += Mathf.Max(pScore+UnityEngine.Random.Range(-2f,2f), 0);
		mDancer1ScoreLabel.text = mDancer1Score.ToString();
		mDancer2Score += Mathf.Max(pScore+UnityEngine.Random.Range(-2f,1f), 0);
		mDancer2ScoreLabel.text = mDancer2Score.ToString();
	}
	
	/// <summary>
	/// Shows the dance buttons due at the current dance time.
	/// </summary>
	private IEnumerator DanceTimeShowButton() {
		yield return new WaitForEndOfFrame();
		
		if (mDanceIndexData == null) {
			// Before data loads, the coroutine exits without advancing the counter.
			yield break;
		}
		
		foreach (TallenorDanceButtonData tDanceButtonData in mDanceIndexData.AppDatas) {
			if (tDanceButtonData.ShowTime == mCurDanceTime) {
				if (tDanceButtonData.oneButtonClickDatas != null) {
					mDanceClick.SetActive(true);
					foreach (TallenorDanceOneButtonClickData tOneButtonClickData in tDanceButtonData.oneButtonClickDatas) {
						// Each entry in a group is passed to the same component, one after
						// another.
						DanceSceneButtonClick script = mDanceClick.GetComponent<DanceSceneButtonClick>();
						script.setButtonPosition(tOneButtonClickData, false);
					}
				}
				if (tDanceButtonData.twoButtonClickDatas != null) {
					mDanceDoubleClick.SetActive(true);
					foreach (TallenorDanceTwoButtonClickData tTwoButtonClickData in tDanceButtonData.twoButtonClickDatas) {
						DanceSceneButtonDoubleClick script = mDanceDoubleClick.GetComponent<DanceSceneButtonDoubleClick>();
						script.setButtonPosition(tTwoButtonClickData, false);
					}
				}
			}
		}
		++mCurDanceTime;
	}
	
	private void DanceDataDownloadFinished(TallenorDanceButtonIndexData pIndexData) {		
		if (pIndexData == null) {
			Debug.LogWarning(this.GetType()+"->DanceDataDownloadFinished: index data download failed.");
			return;
		}
		
		// Data that is missing or empty is rejected, which leaves mDanceIndexData null so the
		// per-frame coroutines keep exiting early.
		if (pIndexData.AppDatas == null || pIndexData.AppDatas.Length <= 0) {
			Debug.LogWarning(this.GetType()+"->DanceDataDownloadFinished: can NOT get app datas.");
			return;
		}
				
		mDanceIndexData = pIndexData;
	}
	
}
