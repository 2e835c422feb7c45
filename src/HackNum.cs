/*
 * Float wrapper that keeps two shadow copies offset by a random amount, so that CheckNum catches
 * any change to pFloat not made through SetNum or ChangeNum.
 */
using System;
using UnityEngine;

[Serializable]
public class HackNum
{
	public float pFloat;
	float pAlt;
	float pInv;
	float pOffset;

	public HackNum(float nNum) {
		pOffset = UnityEngine.Random.Range(0f,37f);
		SetNum(nNum);
	}

	public void ChangeNum(float nNum) {
		pFloat+=nNum;
		pAlt = pOffset+pFloat;
		pInv = pOffset-pFloat;
	}

	public void SetNum(float nNum) {
		pFloat = nNum;
		pAlt = pOffset+pFloat;
		pInv = pOffset-pFloat;
	}

	/// <summary>
	/// Example: with offset 10, SetNum(5) stores 15 and 5; if pFloat is then set to 99 directly,
	/// 109 ≠ 15 and CatchCheat runs.
	/// </summary>
	public bool CheckNum() {
		float vAlt = pOffset+pFloat;
		float vInv = pOffset-pFloat;
		if (vAlt==pAlt && vInv==pInv) {
			return true;
		} else {
			CatchCheat();
			return false;
		}
	}
	
	public void CatchCheat() {
		GoodyScript.gDiedOf = "are an idiot";
		GoodyScript.gKiller = GameScript.gID;
		if(GameScript.gMultiPlayer){
			MUSScript.SubmitDead(GameScript.gID,GoodyScript.gDiedOf);
			MUSScript.LeaveRoom();
		}
		Application.LoadLevel("menu");
		GameScript.gState="Game Over";
	}
}
