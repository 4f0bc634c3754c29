/*
 * Leader attack skill that adds 1 to the card's Strike when its effect plays and takes 1 away
 * again in Stop, so the two calls must come in pairs to keep Strike balanced. ExpectationStrike
 * reports the +1 without changing Strike.
 */
using UnityEngine;

namespace Battle.Skill_NA_0129
{
	// 孫悟空・元気玉
	// （自分のリーダー）のアタック時、
	// このターン１回だけ使える時、という表記はありませんが毎ターン。
	// 【＋１　ドローステップ】

	public class Attack : DefaultAttack
	{
		// --------------------------------------------------
		private const int STRIKE_UP_PARAM = 1;	// ドローステップ
		// --------------------------------------------------
		// コンストラクタ
		public Attack()
		{
		}

		public static SkillBase Create()
		{
			Attack inst = new Attack();
			inst.SetParam(0,0, TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND);
			return inst;
		}

		// スキル実行中　
		// 戦闘系実行中を呼び出す場合は、ここにスキルステートをセット
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC,Card.gameObject,Card.GetCardEffectRot());
			CheckUpdateStrikeParam(aip,STRIKE_UP_PARAM);			// ドローステップ
			// IsUpdateParam is set after the change so the card's display is refreshed.
			Info.Strike ++;
			Info.IsUpdateParam = true;
		}

		public override void Stop()
		{
			CheckUpdateStrikeParam(aip,STRIKE_UP_PARAM);	// ドローステップ
			// Undoes the +1 from PlaySkillEffect before the base class stops.
			Info.Strike--;								
			Info.IsUpdateParam = true;
			base.Stop();
		}
		// スキルを含んだドローステップ
		public override int ExpectationStrike()
		{
			return STRIKE_UP_PARAM;
		}
	}
}
