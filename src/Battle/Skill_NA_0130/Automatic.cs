/*
 * On its owner's turn, while the card is in the character space in the UPGRADE state, adds a
 * DoubleAttack skill to the card's own SkillList and records the addition in ExecutedList.
 * IsExecute first sweeps ExecutedList and, at turn end, removes the added skill at
 * m_AddSkillIndex; it then checks the trigger. Start moves the machine from NONE to ADD_SKILL, and
 * Update adds the skill only if the card has none, then ends at END.
 */
using UnityEngine;

namespace Battle.Skill_NA_0130
{
	// 超サイヤ人
	// このカードがレベルアップ状態なら、
	// このカードに【＋＜連続アタック＞】。
	public class Automatic : SkillBase
	{
		private enum STATE
		{
			NONE,

			ADD_SKILL,			// 戦闘系エフェクト発動

			END,
		};

		// --------------------------------------------------
		// ステート
		private STATE		m_State = STATE.NONE;	// ステート
		// 自分のデッキ
		private Player m_CurrentPlayer;
		// --------------------------------------------------
		private int m_AddSkillIndex;
		// --------------------------------------------------
		public Automatic()
		{
		}

		public static SkillBase Create()
		{
			Automatic inst = new Automatic();
			return inst;
		}

		// スキルタイプ
		// キャラ位置にいないと発動できない
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC,Card.gameObject,Card.GetCardEffectRot());
		}

		// エフェクト中かどうか
		public override bool IsPlayEffect()
		{
			return m_State == STATE.ADD_SKILL;
		}

		// スキル処理
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if(ExecutedList.Count>0){
				// The loop walks backwards so RemoveAt(i) does not shift entries it has not
				// visited yet.
				for(int i = ExecutedList.Count-1;i >=0;i--){
					CardInfo cardinfo = ExecutedList[i].CardInfo;
					/* ターン終わられたら削除　　*/
					if(IsEndTurn(state_info)){
						// m_AddSkillIndex was SkillList.Count just before the Add, so it points at
						// the added skill as long as the list was not reordered in between.
						Info.SkillList.RemoveAt(m_AddSkillIndex);
						ExecutedList.RemoveAt(i);
					}
				}
			}

			// The trigger is checked only from NONE; the card must be in the character space, it
			// must be the owner's turn, and the card must be upgraded.
			if(m_State == STATE.NONE){
				// キャラスペースにいることが前提
				if(Info.Position != CardInfo.POSITION.CHARACTER){
					return false;
				}
				// ターン
				if(!IsCurrentTurn(state_info, current_player)){		// 相手のターンならしない
					return false;
				}
				// レベルアップ状態か
				if(!Info.IsState(CardInfo.STATE.UPGRADE)){
					return false;
				}
				return true;
			}else if(m_State == STATE.ADD_SKILL){
				// In ADD_SKILL, a turn end calls Stop, which does nothing here.
				if(IsEndTurn(state_info)){			// 次のターンになったらクリア
					Stop();
				}
			}
			return false;
		}

		// 行動開始
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;

			if(m_State == STATE.NONE){
				m_State = STATE.ADD_SKILL;
				return true;
			}
			return false;
		}

		// 各スキルの発動
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;
			{
				switch(m_State){
				case STATE.ADD_SKILL:	// スキルを追加
					{
						bool add_check = false;
						// Skips the addition if a DoubleAttack is already present, so the card
						// never gets two.
						for(int i=0;i<Info.SkillList.Count;i++){
							if( Info.SkillList[i] is Battle.Skill_NA_0130.DoubleAttack){
								add_check = true;
								break;
							}
						}
						if(!add_check){
							EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_UPPDER_FIELD,Info.Card.gameObject,Card.GetCardEffectRot());
							DSM.Play("SE","20_skill_powerup");
							SkillBase.ExecutedInfo executedinfo = new ExecutedInfo();
							executedinfo.CardInfo = Info;
																	// スキル追加
							m_AddSkillIndex = Info.SkillList.Count;
							Battle.Skill_NA_0130.DoubleAttack skill = new Battle.Skill_NA_0130.DoubleAttack();
							// The added skill takes this skill's ID, Card and Info, plus its own
							// index and text label.
							skill.ID = this.ID;					// スキルID
							skill.Card = this.Card;				// カード
							skill.Index = m_AddSkillIndex;		// スキル番号
							skill.TextLabel = "Battle_Skill_0130_AddSkillText";// 超サイヤ人レベルアップによる効果のテキスト
							skill.Info = Info;					// カード情報
							Info.SkillList.Add(skill);			// 連続アタックを追加
							ExecutedList.Add(executedinfo);		// 実行リストに追加
						}
						// Reached whether or not a skill was added, so Update returns true on the
						// next call.
						m_State = STATE.END;
					break;
					}
				case STATE.END:
					is_end = true;
					break;
				}
			}
			return is_end;
		}
		// 行動終了処理
		// ターン終了時などに強制的に終了する処理
		public override void Stop()
		{
		}
		// リセット
		// デッキを戻すときの処理
		public override void Reset()
		{
			Stop();
		}
	}
}
