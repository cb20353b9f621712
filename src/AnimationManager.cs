/*
 * Turns per-take frame data in CommonData.m_pBscData into Unity AnimationEvents on the matching
 * animation clip, and answers lookups against the same table. InitAnimationEvent builds one event
 * per frame entry and picks a handler name from the entry's data type. It adds the event only when
 * _CheckHaveEvent has no equal event on record for that clip. The records live in a static
 * dictionary shared by all callers, and ReleaseAnimationEvent drops a clip's record.
 * GetAnimationEvent and GetPoseAttackRange search the same per-take data without touching clips.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationManager
{
	
	/// <summary>
	/// Per-clip record of events already added, shared by every caller, so that initialising the
	/// same clip again does not add duplicates; an entry stays until ReleaseAnimationEvent removes
	/// that clip.
	/// </summary>
	static Dictionary<AnimationClip, AnimeEventRecord> vAnimeEventRecord = new Dictionary<AnimationClip, AnimeEventRecord>();


	/// <summary>
	/// Returns false when the animation has no state named sTakeName or the take has no frame data;
	/// otherwise true, even if no event was added.
	/// </summary>
	public static bool InitAnimationEvent(string sTakeName, Animation animation)
	{
		if (animation[sTakeName] == null){
			return false;
		}
		
		if(CommonData.m_pBscData.m_FullDataList.ContainsKey(sTakeName) == false){
			return false;
		}

		BscFullData pFullData = CommonData.m_pBscData.m_FullDataList[sTakeName];
		int iSize = pFullData.m_DataList.Count;
		for(var i = 0; i < iSize; ++i){
			BscData data = pFullData.m_DataList[i];
			int iSize2 = data.m_FrameDataList.Count;
			for(var j = 0; j < iSize2; ++j){
				BscFrameData frameData = data.m_FrameDataList[j];
				// Each event carries its time, the data type as an int and the take name, which is
				// what GetAnimationEvent takes as its lookup key.
				AnimationEvent evt = new AnimationEvent();
				evt.time = frameData.Frame;
				evt.intParameter = (int)data.m_DataType;
				evt.stringParameter = sTakeName;
				// Hit entries go to OnEventAttack whatever IP1 holds.
				if(data.m_DataType == BscDataType.Hit){
					if(frameData.IP1 == 10){
						evt.functionName = "OnEventAttack";
					} else {
						evt.functionName = "OnEventAttack";
					}
				} else if(data.m_DataType == BscDataType.SFX){
					evt.functionName = "OnEventSFX";
				} else if (data.m_DataType == BscDataType.Sound){
					evt.functionName = "OnEventSound";
				} else if(data.m_DataType == BscDataType.Hold){
					if(frameData.IP1 == 1){
						evt.functionName = "OnEventAttackLockMove";
					} else if(frameData.IP1 == 2){
						evt.functionName = "OnEventAttackUnLockMove";
					} else if(frameData.IP1 == 3){
						evt.functionName = "OnEventAttackLockFace";
					} else if(frameData.IP1 == 4){
						evt.functionName = "OnEventAttackUnLockFace";
					} else if(frameData.IP1 == 5){
						evt.functionName = "OnEventAttackNext";
					} else if(frameData.IP1 == 6){
						evt.time = animation[sTakeName].length;
						evt.functionName = "OnEventAttackEnd";
					} 
				} else if (data.m_DataType == BscDataType.CameraShake){
					evt.time = frameData.Frame;
					evt.intParameter = (int)data.m_DataType;
					evt.stringParameter = sTakeName;
					evt.functionName = "OnEventCameraShake";
				} else if (data.m_DataType == BscDataType.CameraZoom){
					evt.functionName = "OnEventCameraZoom";
				} else {
					continue;
				}

				// The duplicate check also records the event, so it must run exactly once per
				// event and before AddEvent.
				if(_CheckHaveEvent(animation[sTakeName].clip, evt) == false){
					animation[sTakeName].clip.AddEvent(evt);
				}
			}
		}
		return true;
	}
	
	public static void ReleaseAnimationEvent(AnimationClip clip)
	{
		if(vAnimeEventRecord.ContainsKey(clip)){
			vAnimeEventRecord.Remove(clip);
		}
	}
	
	/// <summary>
	/// Returns true when an equal event is already recorded for the clip. Otherwise it records the
	/// event, creating the clip's record on first use, and returns false so the caller adds it.
	/// </summary>
	private static bool _CheckHaveEvent(AnimationClip clip, AnimationEvent evt)
	{
		AnimeEventRecord aer = null;
		if(vAnimeEventRecord.TryGetValue(clip, out aer)){
			foreach(AnimeEventData aed in aer.m_vEventData){
				if(aed.CheckEqual(evt)){
					return true;
				}
			}
			aer.m_vEventData.Add(new AnimeEventData(evt.functionName, evt.time, evt.intParameter, evt.stringParameter));
			return false;
		} else {
			AnimeEventRecord aerAdding = new AnimeEventRecord();
			aerAdding.m_pClip = clip;
			aerAdding.m_vEventData.Add(new AnimeEventData(evt.functionName, evt.time, evt.intParameter, evt.stringParameter));
			vAnimeEventRecord.Add(clip, aerAdding);
		}
		return false;
	}
	
	/// <summary>
	/// Linear search that returns the first entry whose block type equals type and whose Frame
	/// equals frame exactly (float equality). Returns null for an unknown take or no match.
	/// </summary>
	public static BscFrameData GetAnimationEvent(string sTakeName, float frame, int type)
	{
		if(CommonData.m_pBscData.m_FullDataList.ContainsKey(sTakeName) == false){
			return null;
		}

		BscFullData pFullData = CommonData.m_pBscData.m_FullDataList[sTakeName];
		int iSize = pFullData.m_DataList.Count;
		BscDataType dataType = (BscDataType)type;
		for(var i = 0; i < iSize; ++i){
			BscData data = pFullData.m_DataList[i];
			int iSize2 = data.m_FrameDataList.Count;
			for(var j = 0; j < iSize2; ++j){
				BscFrameData frameData = data.m_FrameDataList[j];
				if(data.m_DataType == dataType && frameData.Frame == frame){
					return frameData;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first positive FP5 among Hit entries. An unknown take gives 0, and a known take
	/// with no positive FP5 gives 1.
	/// </summary>
	public static float GetPoseAttackRange(string sTakeName)
	{
		if(CommonData.m_pBscData.m_FullDataList.ContainsKey(sTakeName) == false){
			return 0.0f;
		}

		BscFullData pFullData = CommonData.m_pBscData.m_FullDataList[sTakeName];
		int iSize = pFullData.m_DataList.Count;
		BscDataType dataType = BscDataType.Hit;
		for(var i = 0; i < iSize; ++i){
			BscData data = pFullData.m_DataList[i];
			int iSize2 = data.m_FrameDataList.Count;
			for(var j = 0; j < iSize2; ++j){
				BscFrameData frameData = data.m_FrameDataList[j];
				if(data.m_DataType == dataType && frameData.FP5 > 0.0f){
					return frameData.FP5;
				}
			}
		}
		return 1.0f;
	}
}
