/*
 * Runs one card skill in battle: subclasses override the virtual hooks (skill type, eligibility,
 * start, per-frame update, stop, AI evaluation), and the base class supplies shared phase checks,
 * power and strike changes, drawing, touch picking and opponent-timer handling. BaseIsExecute
 * stores the phase state in StateInfo before asking IsExecute, and BaseUpdate passes straight to
 * Update; the opponent-selection helpers later read that stored StateInfo, so they depend on
 * BaseIsExecute having run first. Most predicates compare the UID of this skill's card, or of a
 * card passed in, against each player's AttackCard and TargetCard. The power helpers start a
 * LeanTween animation of the on-screen number through Field.Instance and change the players'
 * AttackTotalPower or TargetTotalPower at once, so the stored totals are ahead of the animation.
 * The ready flag, ExecutedList and each player's BanSkillList let a skill record what it has
 * already done.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    public partial class SkillBase
    {
        /// <summary>
        /// Record of one earlier execution of this skill: a state code, a turn and the card it
        /// touched. IsExecutedListTarget matches entries first by State and then by the UID of
        /// CardInfo.
        /// </summary>
        public class ExecutedInfo
        {
            public     int State;
            public     int Turn;
            public CardInfo CardInfo;
        }
        /// <summary>
        /// Key of this skill in a player's BanSkillList. RegisterBanSkill, DeleteBanSkill and
        /// IsExistBanSkill all compare by this string.
        /// </summary>
        public string                      ID          = null;
        /// <summary>
        /// Written into the AI play log as the SKILL_INDEX entry by AIPlayLog.
        /// </summary>
        public    int                      Index       = 0;
        public string                      TextLabel   = null;
        public  float                      ExtraTime   = 0;

        /// <summary>
        /// Card object that owns this skill. Its gameObject is the LeanTween target for the power
        /// and strike animations, and it is the default card for the Common and Battle power
        /// helpers when no card_obj is given.
        /// </summary>
        public      Card                 Card        = null;
        /// <summary>
        /// Card data the checks compare against. Its UID is matched with the attacking or target
        /// card, its Position decides the place and bullet checks, and SetReady sets its
        /// IsUpdateParam flag.
        /// </summary>
        public  CardInfo                 Info        = null;
        /// <summary>
        /// Set only through SetReady in this class, which also flags Info for a parameter refresh.
        /// </summary>
        public      bool                 IsReady     = false;
        public       List<ExecutedInfo> ExecutedList = new List<ExecutedInfo>();

        public    PlayLogInfo              PlayLogInfo = null;
        /// <summary>
        /// Phase state from the latest BaseIsExecute call. OpponentSelectIn and OpponentSelectEnd
        /// read it, so it must be set before they run.
        /// </summary>
        public      StateInfo                StateInfo   = null;
        public   bool                        m_IsLifeCost = false;  //ライフコストに使われたかどうか

        protected Vector2                    m_TouchStart = new Vector2();  //タッチ開始位置
        protected  float                      m_TouchTime = 0;  //タッチし続けているかどうか用
        protected  Card                   m_DetailCard = null;  //どのカードを押したか
        protected    bool                    m_IsDetail = false;  //詳細カード確認中かどうか
        protected     int                 m_PowerParamCnt = 0;
        /// <summary>
        /// Toggle used by CheckUpdateStrikeParam: at 0 the next call adds strike, above 0 the next
        /// call takes it away and resets the count to 0.
        /// </summary>
        protected     int                m_StrikeParamCnt = 0;

        /// <summary>
        /// Index layout of PlayLogInfo.Param for skill logs. The first three slots hold where the
        /// skill sits; ADD0 and END both equal ADD_START (3), so with no skill-specific entries the
        /// base layout ends at index 3.
        /// </summary>
        public enum SKILL_PARAM
        {
            POSITION      = 0,
            INDEX         = 1,
            SKILL_INDEX   = 2,
            ADD_START     = 3,
            // A skill's own entries start here.
            ADD0          = ADD_START,
            END           = ADD_START,
        }

        // The first Param index of an activated (main) and of an automatic skill's own entries.
        public const int ACTIVATED_MAIN_END = (int)SKILL_PARAM.ADD_START;
        public const int AUTOMATIC_END      = (int)SKILL_PARAM.ADD_START;

        // 各スキルの実装先でスキル選択バリエーションをコンストラクタで入れる
        public delegate SkillBase CreateFunc();

        /// <summary>
        /// スキルの種類を取得
        /// </summary>
        /// <returns>スキルの種類</returns>
        public virtual SKILL_TYPE GetSkillType()
        {
            // The base reports INVALID. IsEnableSkill takes its one-per-card branch only for
            // subclasses that return ATTACK.
            return SKILL_TYPE.INVALID;
        }

        /// <summary>
        /// スキルの発動エフェクトを呼ぶか
        /// </summary>
        /// <returns>スキル発動エフェクト呼ぶかのフラグ</returns>
        public virtual bool IsPlayEffect()
        {
            return true;
        }

        /// <summary>
        /// スキルの発動テロップを呼ぶか
        /// </summary>
        /// <returns>スキル発動テロップ呼ぶかのフラグ</returns>
        public virtual bool IsTelopCutIn()
        {
            return true;
        }

        /// <summary>
        /// スキル発動チェック用エフェクトの再生
        /// </summary>
        public virtual void PlaySkillEffect()
        {
             
        }

        /// <summary>
        /// スキル発動中かのチェック
        /// </summary>
        /// <returns>スキル発動中かのフラグ</returns>
        public virtual bool IsRunning( Player current_player,  Player target_player)
        {
            // Base answer is false, so an ATTACK skill that does not override this never blocks
            // another ATTACK skill in IsEnableSkill.
            return false;
         }

        /// <summary>
        /// Stores state_info before delegating, so helpers that read StateInfo later
        /// (OpponentSelectIn, OpponentSelectEnd) see the phase from the latest eligibility check.
        /// </summary>
        public bool BaseIsExecute(StateInfo state_info,  Player current_player, Player target_player)
        {
            StateInfo = state_info;
            return IsExecute(state_info,  current_player, target_player);
        }

        /// <summary>
        /// ※スキル必要最低限のミニマム条件のみチェックしてください
        /// スキルが発動可能かのチェック
        /// </summary>
        /// <param name="state_info">フェーズ状態</param>
        /// <param name="current_player">起動プレイヤー</param>
        /// <param name="target_player">対象プレイヤー</param>
        /// <returns>発動可能かのフラグ</returns>
        public virtual bool IsExecute(StateInfo state_info,  Player current_player, Player target_player)
        {
            // Base answer is false, so a skill without an override is never eligible.
            return false;
        }

        /// <summary>
        /// スキル発動開始
        /// </summary>
        /// <param name="current_player">起動プレイヤー</param>
        /// <param name="target_player">対象プレイヤー</param>
        /// <returns>スキル発動のフラグ</returns>
        public virtual bool Start(Player current_player, Player target_player, PlayLogInfo log = null)
        {
            // Base answer is false: nothing is started.
            return false;
        }

        /// <summary>
        /// Thin wrapper around Update, kept beside BaseIsExecute so callers drive every skill
        /// through the same two entry points.
        /// </summary>
        public bool BaseUpdate(PhaseBase phase, Player current_player, Player target_player)
        {
            return Update(phase, current_player, target_player);
        }

        /// <summary>
        /// スキル発動更新
        /// </summary>
        /// <param name="phase">フェーズ</param>
        /// <param name="current_player">起動プレイヤー</param>
        /// <param name="target_player">対象プレイヤー</param>
        /// <returns>スキルの終了フラグ</returns>
        public virtual bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            // The base never reports the skill as finished.
            return false;
        }

        /// <summary>
        /// スキル発動終了
        /// </summary>
        public virtual void    Stop()
        {
         }

        public virtual void    Reset()
        {
        }

        /// <summary>
        /// スキルを発動完了した時に呼ばれるメソッド
        /// </summary>
        public virtual void AlreadyDone()
        {
             
        }

        /// <summary>
        /// パワーアップの対象かどうか
        /// </summary>
        public virtual bool IsPowerUpTarget(CardInfo info)
        {
            // IsPowerPlus asks the skills of another card this question about this skill's Info;
            // returning false here means a skill needs its own override to grant a power boost.
            return false;
         }

        /// <summary>
        /// パワーダウンの対象かどうか
        /// </summary>
        public virtual bool IsPowerDownTarget(CardInfo info)
        {
            return false;
         }

        /// <summary>
        /// パワーアップの対象(ターゲット分)
        /// </summary>
        public virtual bool IsRecheckTarget()
        {
            return false;
        }

        /// <summary>
        /// Fills the shared head of a skill log entry: the acting player's ID, the SKILL type, and
        /// the three SKILL_PARAM slots from Info's position, Info's position index and this skill's
        /// Index. Param needs at least three slots; skill-specific values belong from ADD_START
        /// onward.
        /// </summary>
        public virtual void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
        {
            ai_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
            ai_log.LogType = PlayLogInfo.TYPE.SKILL;
            ai_log.Param[(int)SKILL_PARAM.POSITION]    = (int)Info.Position      ;
            ai_log.Param[(int)SKILL_PARAM.INDEX   ]    =      Info.PosIndex      ;
            ai_log.Param[(int)SKILL_PARAM.SKILL_INDEX] =      Index              ;

        }

        /// <summary>
        /// 実行済みリストに指定状態で登録されたカードかどうか
        /// </summary>
        protected bool IsExecutedListTarget(CardInfo info, int check_exe_state)
        {
            // Linear scan over every entry. An entry counts only when its State equals
            // check_exe_state exactly and it holds a card; entries with a null CardInfo are
            // skipped instead of read. Example: with entries {State 1, UID 7} and {State 2, null},
            // asking (UID 7, 1) gives true and (UID 7, 2) gives false.
            for (int i = 0; i < ExecutedList.Count; ++i)
            {
                if (ExecutedList[i].State != check_exe_state)
                {
                    continue;
                }
                if (ExecutedList[i].CardInfo == null)
                {
                    continue;
                }
                // Cards are matched by UID, not by object reference.
                if (ExecutedList[i].CardInfo.UID == info.UID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With no argument this clears readiness, since enable defaults to false. It also flags
        /// Info for a parameter refresh and returns the value it set, so a caller can use it
        /// inline.
        /// </summary>
        public bool SetReady(bool enable = false)
        {
            IsReady = enable;
            Info.IsUpdateParam = true;
            return enable;
        }

        public virtual void AutoSkillEvaluationData(Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data)
        {
        }

        /// <summary>
        /// Base returns null, not an empty list, so callers must check for null.
        /// </summary>
        public           virtual List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList(Player ai_player, Player target_player, bool is_last = false)
        {
            return null;
        }

        /// <summary>
        /// Base expected power and strike gain is 0.
        /// </summary>
        public virtual int ExpectationPower() 
        {
            return 0;
        }
        public virtual int ExpectationStrike()
        {
            return 0;
        }

        /// <summary>
        /// スキル情報を更新時に呼ばれる
        /// </summary>
        public virtual void SetEvertInfo()
        {

        }


        /// <summary>
        /// 自分のターン中なのかどうか
        /// </summary>
        /// <returns>自分のターン中であるかどうか</returns>
        protected bool IsCurrentTurn(StateInfo state_info, Player current_player)
        {
            // True when the state's current player ID equals this player's ID.
            bool ret = (state_info.GetCurrentPlayerID() == current_player.Info.ID);
            
            return ret;
        }

        /// <summary>
        /// スキルを起動させてよいターン中なのかどうか
        /// </summary>
        /// <returns>スキルを起動させてよいターン中であるかどうか</returns>
        protected bool IsActivateAbleTurn(StateInfo state_info, Player current_player, Player target_player)
        {
            // In DEFENSE the check switches to target_player, so it is true when the state's
            // current player is target_player; in every other phase it is true when that player is
            // current_player.
            Player player =  ((state_info.Phase == StateInfo.PHASE.DEFENSE) ? target_player : current_player);

            bool ret = IsCurrentTurn(state_info,player);

            return ret;
        }

        /// <summary>
        /// アタック,ブレイクスキル以外は1枚1つまで
        /// </summary>
        protected bool IsEnableSkill(Player current_player,Player target_player)
        {
            // For an ATTACK-type skill, every ATTACK skill on the card, this one included, is
            // asked IsRunning; if any is running, this skill is refused, so a card runs at most
            // one attack skill at a time. Other skill types skip this loop.
            SKILL_TYPE skill_type = GetSkillType();
            if(skill_type == SKILL_TYPE.ATTACK)
            {
                //アタック、ブレイクスキル以外はカード毎で1つ
                CardInfo card_info = Card.GetCardInfo(true);
                for (int i = 0; i < card_info.SkillList.Count; ++i)
                {
                    if (card_info.SkillList[i].GetSkillType() == SKILL_TYPE.ATTACK)
                    {
                        if(card_info.SkillList[i].IsRunning(current_player,target_player))
                        {
                            return false;
                        }
                    }
                }
            }


            // The skill must also belong to the card it sits on: Info's SysID has to equal the
            // SysID of Card.Info.
            bool ret = Info.SysID == Card.Info.SysID;

            return ret;
        }

        /// <summary>
        /// アタック関連スキルの発動中のチェック
        /// </summary>
        /// <returns>バトルフェーズで自分のカードがアタッカーであるかどうか</returns>
        protected bool IsExecuteAttackSkill(StateInfo state_info, Player current_player)
        {
            //バトルフェーズでない
            if(state_info.Phase != StateInfo.PHASE.BATTLE)
            {
                // True only in the BATTLE phase with this skill's card as the current attacker.
                return false;
            }

            //こちらのプレイヤーがアタッカーでない
            if (!IsAttack(current_player))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ストライク以前スキルの発動中のチェック
        /// </summary>
        /// <returns>ストライクの攻防パワー判定の直前かどうか</returns>
        protected bool IsExecutePreStrikeSkill(StateInfo state_info, Player current_player, Player target_player)
        {
            // Every guard must pass: the skill is enabled, the phase is RESULT with phase state 6,
            // this card is attacking, the target is the opponent's hero, the attack total is at
            // least the target total, and the target is not flagged IsLifeNoDamage. Example: 5000
            // against 5000 passes the power guard, 4000 against 5000 fails it.
            if(!IsEnableSkill(current_player,target_player))
            {
                return false;
            }
            
            //リザルトフェーズでない
            if (state_info.Phase != StateInfo.PHASE.RESULT)
            {
                return false;
            }
            //攻防パワー判定中でない
            if (state_info.GetPhaseInstance().GetPhaseState() != 6)
            {
                return false;
            }
            //攻撃者判定に入っていない
            if (current_player.AttackCard == null || (current_player.AttackCard.UID != Info.UID))
            {
                return false;
            }
            //防御者判定に入っていない
            if (current_player.TargetCard == null || (current_player.TargetCard.UID != target_player.HeroCard.UID))
            {
                return false;
            }
            //防御者パワーが攻撃者パワーを超えた
            if (current_player.AttackTotalPower < current_player.TargetTotalPower)
            {
                return false;
            }
            //ライフダメージブロックが必要ではない
            if (target_player.IsLifeNoDamage)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ストライクスキルの発動中のチェック
        /// </summary>
        /// <returns>ストライクのダメージ判定の直前かどうか</returns>
        protected bool IsExecuteStrikeSkill(StateInfo state_info, Player current_player, Player target_player)
        {
            // Same guards as IsExecutePreStrikeSkill except that the phase state must be 13, the
            // value IsEndAttack checks.
            if (!IsEnableSkill(current_player, target_player))
            {
                return false;
            }
            
            //リザルトフェーズでない
            if (state_info.Phase != StateInfo.PHASE.RESULT)
            {
                return false;
            }
            //戦闘フェーズ終了に入っていない
            if (state_info.GetPhaseInstance().GetPhaseState() != 13)
            {
                return false;
            }
            //攻撃者判定に入っていない
            if (current_player.AttackCard == null || (current_player.AttackCard.UID != Info.UID))
            {
                return false;
            }
            //防御者判定に入っていない
            if (current_player.TargetCard == null || (current_player.TargetCard.UID != target_player.HeroCard.UID))
            {
                return false;
            }
            //防御者パワーが攻撃者パワーを超えた
            if (current_player.AttackTotalPower < current_player.TargetTotalPower)
            {
                return false;
            }
            //ライフダメージブロックが必要ではない
            if (target_player.IsLifeNoDamage)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// アタック終了スキルの発動中のチェック
        /// </summary>
        /// <returns>アタック終了スキルの発動中かの判定</returns>
        protected bool IsAttackEnd(StateInfo state_info, Player current_player,CardInfo card = null)
        {
            // card defaults to this skill's Info, so a caller can ask about a different card.
            CardInfo enable_card = ((card == null) ? Info : card);

            //リザルトフェーズでない
            if (state_info.Phase != StateInfo.PHASE.RESULT)
            {
                // Only the phase and the attacker's UID are checked; the target plays no part
                // here.
                return false;
            }
            //自分のカードがアタックしたカードでない
            if (current_player.AttackCard == null || (current_player.AttackCard.UID != enable_card.UID))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 場のスキルかをチェック
        /// </summary>
        protected bool IsPlaceSkill(StateInfo state_info)
        {
            //カード本体のポジションが場ポジでない
            if (Info.Position != CardInfo.POSITION.CHARACTER)
            {
                return false;
            }
            // state_info is not read; the result depends only on Info.Position being CHARACTER,
            // and in IsBulletSkill on it being BULLET.
            return true;
        }

        /// <summary>
        /// バレットかをチェック
        /// </summary>
        protected bool IsBulletSkill(StateInfo state_info)
        {
            //カード本体のポジションがバレットでない
            if (Info.Position != CardInfo.POSITION.BULLET)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// アタックブレイクスキルの発動中のチェック
        /// </summary>
        /// <returns>アタックブレイクスキルの発動中かの判定</returns>
        protected bool IsAttackBreakSkill(StateInfo state_info, Player current_player, Player target_player, CardInfo cardinfo = null)
        {
            // True when the skill is enabled, the phase is RESULT, the attacker is cardinfo (or
            // Info when none is given), the target is not the opponent's hero, and the target card
            // has already moved to ENERGY. IsBattleAttack has already ruled out a null TargetCard,
            // so reading its Position afterwards cannot hit null.
            if (!IsEnableSkill(current_player,target_player))
            {
                return false;
            }

            //リザルトフェーズでない
            if (state_info.Phase != StateInfo.PHASE.RESULT)
            {
                return false;
            }
            //ダメージ判定の時点で自分が攻撃者でない
            if (!IsAttack(current_player,cardinfo))
            {
                return false;
            }
            //ヒーロー（ライフ）以外にアタックした
            if (!IsBattleAttack(current_player,target_player))
            {
                return false;
            }
            //ターゲットがエネルギーに移った
            if (current_player.TargetCard.Position == CardInfo.POSITION.ENERGY)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// バトル中のカードかのチェック
        /// </summary>
        /// <returns>戦闘参加カードかの判定</returns>
        protected bool IsBattle(Player current_player, Player target_player, CardInfo cardinfo = null)
        {
            // Attack is tested on current_player and target on target_player; if the card is the
            // attacker, the target test is skipped.
            return (IsAttack(current_player,cardinfo)||IsTarget(target_player, cardinfo));
        }

        /// <summary>
        /// 自分がアタッカーかのチェック
        /// </summary>
        /// <returns>自分のカードがアタッカーであるかどうか</returns>
        protected bool IsAttack(Player current_player, CardInfo cardinfo = null)
        {
            // A missing attacker fails at once. A passed cardinfo replaces Info as the card
            // compared; it is not checked in addition to Info.
            if(current_player.AttackCard == null)
            {
                return false;
            }

            //チェック用カードが渡されている場合
            if (cardinfo != null)
            {
                if(current_player.AttackCard.UID != cardinfo.UID)
                {
                    return false;
                }
            }
            //自分が攻撃カードでない
            else if(current_player.AttackCard.UID != Info.UID)
            {
                 return false;
            }

            return true;
        }

        /// <summary>
        /// 自分がターゲットかのチェック
        /// </summary>
        /// <returns>自分のカードがターゲットであるかどうか</returns>
        protected bool IsTarget(Player current_player, CardInfo cardinfo = null)
        {
            // The parameter holds whichever player's TargetCard is tested; IsBattle and the
            // Up/Down helpers pass target_player here, and the Target* helpers pass
            // current_player.
            if(current_player.TargetCard == null)
            {
                return false;
            }

            //チェック用カードが渡されている場合
            if (cardinfo != null)
            {
                if (current_player.TargetCard.UID != cardinfo.UID)
                {
                    return false;
                }
            }
            //自分がターゲットカードでない
            else if (current_player.TargetCard.UID != Info.UID)
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// バレット関連のスキルかのチェック
        /// </summary>
        /// <returns>カードがバレットの位置にあるかどうか</returns>
        protected bool IsBullet(CardInfo cardinfo)
        {
            // A null card gives false, so the "|| IsBullet(cardinfo)" tests in the power helpers
            // add nothing when no card is passed.
            if(cardinfo != null)
            {
                if(cardinfo.Position == CardInfo.POSITION.BULLET)
                {
                    return true;
                }
            }
           

            return false;
        }

        /// <summary>
        /// ヒーローか（ライフ）にアタック中かのチェック
        /// </summary>
        protected bool IsLeaderAttack(Player current_player, Player target_player)
        {
            //相手のターゲットがヒーローUIDでない
            if (current_player.TargetCard == null || (current_player.TargetCard.UID != target_player.HeroCard.UID))
            {
                // Reverse of IsBattleAttack, except that both give false when there is no
                // TargetCard.
                return false;
            }
            return true;
        }
        /// <summary>
        /// ヒーロー以外にアタック中かのチェック
        /// </summary>
        protected bool IsBattleAttack(Player current_player, Player target_player)
        {
            //相手のターゲットがヒーローUID
            if (current_player.TargetCard == null || (current_player.TargetCard.UID == target_player.HeroCard.UID))
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// 現在のフェーズかのチェック(リザルト、戦闘時に効果が切れるスキル用)
        /// ※フェーズ:リザルトフェーズでリザルトフェーズが終わると効果が切れるスキル
        /// </summary>
        /// <returns>現在の状態が有効期限内かの判定</returns>
        protected bool IsCurrentBattlePhase(StateInfo state_info, Player current_player, CardInfo card = null)
        {
            // BATTLE and DEFENSE give false. RESULT gives false only while the attacker is still
            // card (or Card.Info when card is null), and true when there is no attacker or a
            // different one. Any other phase gives true. Example: in RESULT with attacker UID 12
            // and Card.Info.UID 12 the answer is false; once AttackCard is cleared it is true.
            switch (state_info.Phase)
            {
                case StateInfo.PHASE.BATTLE:
                case StateInfo.PHASE.DEFENSE:
                    return false;
                case StateInfo.PHASE.RESULT:
                    {
                        if (current_player.AttackCard == null)
                        {
                            return true;
                        }
                        //攻撃カードがカード固定で選択されている
                        else if (card != null)
                        {
                            if (current_player.AttackCard.UID == card.UID)
                            {
                                return false;
                            }
                        }
                        //攻撃カードが自分に固定して選択されている
                        else if(card == null)
                        {
                            if(current_player.AttackCard.UID == Card.Info.UID)
                            {
                                return false;
                            }
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// 攻防パワー判定後かのチェック
        /// </summary>
        /// <returns>攻防パワー判定後フェーズかの判定</returns>
        protected bool IsEndPowerJudge(StateInfo state_info)
        {
            //リザルトフェーズでない
            if (state_info.Phase != StateInfo.PHASE.RESULT)
            {
                return false;
            }
            //攻防パワー判定後でない
            if (Field.Instance.GetNowPhaseInstance().GetPhaseState() != 6)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ストライク終了後かのチェック
        /// </summary>
        /// <returns>ストライク終了後フェーズかの判定</returns>
        protected bool IsEndAttack(StateInfo state_info)
        {
            //リザルトフェーズでない
            if (state_info.Phase != StateInfo.PHASE.RESULT)
            {
                return false;
            }
            //ストライク終了後でない
            if (Field.Instance.GetNowPhaseInstance().GetPhaseState() != 13)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 戦闘終了後かのチェック
        /// </summary>
        /// <returns>戦闘終了後フェーズかの判定</returns>
        protected bool IsEndBattle(StateInfo state_info)
        {
            //リザルトフェーズでない
            if (state_info.Phase != StateInfo.PHASE.RESULT)
            {
                return false;
            }
            //戦闘終了後でない
            if (Field.Instance.GetNowPhaseInstance().GetPhaseState() != 23)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ターン終了後フェーズかのチェック
        /// </summary>
        /// <returns>ターン終了後フェーズかの判定</returns>
        protected bool IsEndTurn(StateInfo state_info)
        {
            // Only the phase is compared; no phase state is read.
            return state_info.Phase == StateInfo.PHASE.END;
        }

        /// <summary>
        /// 対象カードにスキルが設定されているかのチェック
        /// </summary>
        /// <returns>対象カードにスキルが設定されているかの判定</returns>
        protected bool IsNonSkill(CardInfo cardinfo)
        {
            //スキルを1つも持っていない
            if (cardinfo.SkillList.Count != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// スキルブレイクの対象かチェック
        /// </summary>
        /// <param name="player">ブレイクしようとしているプレイヤー</param>
        /// <param name="cardinfo">カード情報</param>
        /// <returns>ブレイク対象の場合はtrue</returns>
        public bool IsPlayerSkillBreak(Player player, CardInfo cardinfo = null)
        {
            // Refuses only when the card carries OWN_NO_BREAK and is on the same side as player's
            // hero. Example: an OWN_NO_BREAK card of player type X gives false for the player
            // whose hero is X and true for the opponent.
            CardInfo target_info = ((cardinfo == null) ? Info : cardinfo);

            //自分のプレイヤーがブレイクしてはならないカードをブレイク
            if (target_info.IsState(CardInfo.STATE.OWN_NO_BREAK) && target_info.PlayerType == player.HeroCard.PlayerType)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 攻撃パワーアップ
        /// </summary>
        protected void UpAttackParam(Player current_player, int up_power, CardInfo cardinfo = null)
        {
            // A null player makes this a no-op, with no tween and no change.
            if (current_player == null)
            {
                return;
            }

            // Applies when cardinfo (or Info when none is given) is the attacker, or when cardinfo
            // is in the bullet position. Any tween still running on Card is cancelled first, then
            // a 0.4 s tween reports each value to Field.Instance with Info.PlayerType as its
            // parameter. Example: total 3000, up_power 500 animates 3000 to 3500 on screen.
            if (IsAttack(current_player, cardinfo)||IsBullet(cardinfo))
            {
                LeanTween.cancel(Card.gameObject);
                LeanTween.value(Card.gameObject, current_player.AttackTotalPower, (float)current_player.AttackTotalPower + up_power, 0.4f).setOnUpdate((float value, object obj) =>
                {
                    Field.Instance.PowerParamUpdate(value, obj);
                }).setOnUpdateParam((int)Info.PlayerType);
                // The stored total changes at once rather than through the tween, so checks later
                // in the same frame already see 3500.
                current_player.AttackTotalPower += up_power;
            }
        }

        /// <summary>
        /// ターゲットパワーアップ
        /// </summary>
        protected void UpTargetParam(Player target_player, int up_power, CardInfo cardinfo = null)
        {
            if (target_player == null)
            {
                return;
            }

            // Same as UpAttackParam, but it tests target_player's TargetCard and raises
            // TargetTotalPower.
            if (IsTarget(target_player, cardinfo)||IsBullet(cardinfo))
            {
                LeanTween.cancel(Card.gameObject);
                LeanTween.value(Card.gameObject, target_player.TargetTotalPower, (float)target_player.TargetTotalPower + up_power, 0.4f).setOnUpdate((float value, object obj) =>
                {
                    Field.Instance.PowerParamUpdate(value, obj);
                }).setOnUpdateParam((int)Info.PlayerType);
                target_player.TargetTotalPower += up_power;
            }
        }

        /// <summary>
        /// 攻撃パワーダウン
        /// </summary>
        protected void DownAttackParam(Player current_player, int up_power, CardInfo cardinfo = null)
        {
            if (current_player == null)
            {
                return;
            }

            // No lower bound is applied, so the total drops by the full amount.
            if (IsAttack(current_player, cardinfo)||IsBullet(cardinfo))
            {
                LeanTween.cancel(Card.gameObject);
                LeanTween.value(Card.gameObject, current_player.AttackTotalPower, (float)current_player.AttackTotalPower - up_power, 0.4f).setOnUpdate((float value, object obj) =>
                {
                    Field.Instance.PowerParamUpdate(value, obj);
                }).setOnUpdateParam((int)Info.PlayerType);
                current_player.AttackTotalPower -= up_power;
            }
        }

        /// <summary>
        /// 戦闘中で攻撃パワーアップ
        /// </summary>
        protected void BattleUpAttackParam(StateInfo state_info, Player current_player, Player target_player, int up_power, CardInfo cardinfo = null)
        {
            if (current_player == null)
            {
                return;
            }

            //攻撃判定時
            if (state_info.Phase != StateInfo.PHASE.DEFENSE)
            {
                //攻撃カードの場合
                if (IsAttack(current_player,cardinfo)||IsBullet(cardinfo))
                {
                    LeanTween.cancel(Card.gameObject);
                    LeanTween.value(Card.gameObject, current_player.AttackTotalPower, (float)current_player.AttackTotalPower + up_power, 0.4f).setOnUpdate((float value, object obj) =>
                     {
                         Field.Instance.PowerParamUpdate(value, obj);
                     }).setOnUpdateParam((int)Info.PlayerType);
                    current_player.AttackTotalPower += up_power;
                }
                //防御カードの場合
                else if (IsTarget(target_player, cardinfo))
                {
                    LeanTween.cancel(Card.gameObject);
                    LeanTween.value(Card.gameObject, target_player.TargetTotalPower, (float)target_player.TargetTotalPower + up_power, 0.4f).setOnUpdate((float value, object obj) =>
                     {
                         Field.Instance.PowerParamUpdate(value, obj);
                     }).setOnUpdateParam((int)Info.PlayerType);
                    target_player.TargetTotalPower += up_power;
                }

            }
            //防御判定時
            else    
            {
                //防御カードの場合
                if (IsTarget(target_player, cardinfo)||IsBullet(cardinfo))
                {
                    LeanTween.cancel(Card.gameObject);
                    LeanTween.value(Card.gameObject, target_player.TargetTotalPower, (float)target_player.TargetTotalPower + up_power, 0.4f).setOnUpdate((float value, object obj) =>
                    {
                        Field.Instance.PowerParamUpdate(value, obj);
                    }).setOnUpdateParam((int)Info.PlayerType);
                    target_player.TargetTotalPower += up_power;
                }
                //攻撃カードの場合
                else if(IsAttack(current_player,cardinfo))
                {
                    LeanTween.cancel(Card.gameObject);
                    LeanTween.value(Card.gameObject, current_player.AttackTotalPower, (float)current_player.AttackTotalPower + up_power, 0.4f).setOnUpdate((float value, object obj) =>
                    {
                        Field.Instance.PowerParamUpdate(value, obj);
                    }).setOnUpdateParam((int)Info.PlayerType);
                    current_player.AttackTotalPower += up_power;
                }
            
            }
        }

        /// <summary>
        /// 戦闘中で攻撃パワーダウン
        /// </summary>
        protected void BattleDownAttackParam(StateInfo state_info, Player current_player, Player target_player, int up_power, CardInfo cardinfo = null)
        {
            if (current_player == null)
            {
                return;
            }

            //攻撃判定時
            if (state_info.Phase != StateInfo.PHASE.DEFENSE)
            {
                if (IsAttack(current_player, cardinfo)||IsBullet(cardinfo))
                {
                    LeanTween.cancel(Card.gameObject);
                    LeanTween.value(Card.gameObject, current_player.AttackTotalPower, (float)current_player.AttackTotalPower - up_power, 0.4f).setOnUpdate((float value, object obj) =>
                     {
                         Field.Instance.PowerParamUpdate(value, obj);
                     }).setOnUpdateParam((int)Info.PlayerType);
                    current_player.AttackTotalPower -= up_power;
                }
                else if (IsTarget(target_player, cardinfo))
                {
                    LeanTween.cancel(Card.gameObject);
                    LeanTween.value(Card.gameObject, target_player.TargetTotalPower, (float)target_player.TargetTotalPower - up_power, 0.4f).setOnUpdate((float value, object obj) =>
                     {
                         Field.Instance.PowerParamUpdate(value, obj);
                     }).setOnUpdateParam((int)Info.PlayerType);
                    target_player.TargetTotalPower -= up_power;
                }

            }
            //防御判定時
            else
            {
                //防御カードの場合
                if (IsTarget(target_player, cardinfo)||IsBullet(cardinfo))
                {
                    LeanTween.cancel(Card.gameObject);
                    LeanTween.value(Card.gameObject, target_player.TargetTotalPower, (float)target_player.TargetTotalPower - up_power, 0.4f).setOnUpdate((float value, object obj) =>
                    {
                        Field.Instance.PowerParamUpdate(value, obj);
                    }).setOnUpdateParam((int)Info.PlayerType);
                    target_player.TargetTotalPower -= up_power;
                }
                //攻撃カードの場合
                else if (IsAttack(current_player, cardinfo))
                {
                    LeanTween.cancel(Card.gameObject);
                    LeanTween.value(Card.gameObject, current_player.AttackTotalPower, (float)current_player.AttackTotalPower - up_power, 0.4f).setOnUpdate((float value, object obj) =>
                    {
                        Field.Instance.PowerParamUpdate(value, obj);
                    }).setOnUpdateParam((int)Info.PlayerType);
                    current_player.AttackTotalPower -= up_power;
                }

            }
        }

        /// <summary>
        /// (カードターゲット)攻撃パワーアップ
        /// </summary>
        protected void TargetUpAttackParam(Player current_player, int up_power, CardInfo cardinfo)
        {
            if (current_player == null)
            {
                return;
            }
            // Needs a card: the tween runs on cardinfo.Card's gameObject and reports
            // cardinfo.PlayerType, so the animation belongs to the affected card rather than to
            // this skill's card.
            if(cardinfo == null)
            {
                return;
            }

            // Only current_player's TargetTotalPower is raised; there is no attacker branch here.
            if (IsTarget(current_player, cardinfo)||IsBullet(cardinfo))
            {
                LeanTween.cancel(cardinfo.Card.gameObject);
                LeanTween.value(cardinfo.Card.gameObject, current_player.TargetTotalPower, (float)current_player.TargetTotalPower + up_power, 0.4f).setOnUpdate((float value, object obj) =>
                {
                    Field.Instance.PowerParamUpdate(value, obj);
                }).setOnUpdateParam((int)cardinfo.PlayerType);
                current_player.TargetTotalPower += up_power;
            }
        }

        /// <summary>
        /// (カードターゲット)攻撃パワーダウン
        /// </summary>
        protected void TargetDownAttackParam(StateInfo state_info, Player current_player,Player target_player, int up_power, CardInfo cardinfo)
        {
            if (current_player == null)
            {
                return;
            }
            if (cardinfo == null)
            {
                return;
            }

            //攻撃判定時
            if (state_info.Phase != StateInfo.PHASE.DEFENSE)
            {
                if (IsTarget(current_player,cardinfo) || IsBullet(cardinfo))
                {
                    LeanTween.cancel(cardinfo.Card.gameObject);
                    LeanTween.value(cardinfo.Card.gameObject, current_player.TargetTotalPower, (float)current_player.TargetTotalPower - up_power, 0.4f).setOnUpdate((float value, object obj) =>
                    {
                        Field.Instance.PowerParamUpdate(value, obj);
                    }).setOnUpdateParam((int)cardinfo.PlayerType);
                    current_player.TargetTotalPower -= up_power;
                }
                else if(IsAttack(target_player, cardinfo))
                {
                    LeanTween.cancel(cardinfo.Card.gameObject);
                    LeanTween.value(cardinfo.Card.gameObject, target_player.AttackTotalPower, (float)target_player.AttackTotalPower - up_power, 0.4f).setOnUpdate((float value, object obj) =>
                    {
                        Field.Instance.PowerParamUpdate(value, obj);
                    }).setOnUpdateParam((int)cardinfo.PlayerType);
                    target_player.AttackTotalPower -= up_power;
                }
            }
            //防御判定時
            else
            {
                if (IsAttack(target_player, cardinfo) || IsBullet(cardinfo))
                {
                    LeanTween.cancel(cardinfo.Card.gameObject);
                    LeanTween.value(cardinfo.Card.gameObject, target_player.AttackTotalPower, (float)target_player.AttackTotalPower - up_power, 0.4f).setOnUpdate((float value, object obj) =>
                    {
                        Field.Instance.PowerParamUpdate(value, obj);
                    }).setOnUpdateParam((int)cardinfo.PlayerType);
                    target_player.AttackTotalPower -= up_power;
                }
                //防御カードの場合
                else if (IsTarget(current_player, cardinfo))
                {
                    LeanTween.cancel(cardinfo.Card.gameObject);
                    LeanTween.value(cardinfo.Card.gameObject, current_player.TargetTotalPower, (float)current_player.TargetTotalPower - up_power, 0.4f).setOnUpdate((float value, object obj) =>
                    {
                        Field.Instance.PowerParamUpdate(value, obj);
                    }).setOnUpdateParam((int)cardinfo.PlayerType);
                    current_player.TargetTotalPower -= up_power;
                }
            }
        }

        /// <summary>
        /// 攻撃、防御ストライクの更新
        /// </summary>
        protected void CheckUpdateStrikeParam(Player current_player, int up_strike)
        {
            if (current_player == null)
            {
                return;
            }

            // Alternates by call: at count 0 strike is added and the count becomes 1; the next
            // call takes the same amount away and resets to 0. The count changes even when this
            // card is not attacking, so the pairing holds either way. Example: AttackStrike 1,
            // up_strike 1 gives 2, then back to 1.
            if (m_StrikeParamCnt > 0)
            {
                if (IsAttack(current_player))
                {
                    // Unlike the power helpers, no running tween is cancelled before this one
                    // starts.
                    LeanTween.value(Card.gameObject, current_player.AttackStrike, (float)current_player.AttackStrike - up_strike, 0.4f).setOnUpdate((float value, object obj) =>
                    {
                        Field.Instance.StrikeParamUpdate(value, obj);
                    }).setOnUpdateParam((int)Info.PlayerType);
                    current_player.AttackStrike -= up_strike;
                }
                m_StrikeParamCnt = 0;
            }
            else
            {
                m_StrikeParamCnt++;
                if (IsAttack(current_player))
                {
                    LeanTween.value(Card.gameObject, current_player.AttackStrike, (float)current_player.AttackStrike + up_strike, 0.4f).setOnUpdate((float value, object obj) =>
                    {
                        Field.Instance.StrikeParamUpdate(value, obj);
                    }).setOnUpdateParam((int)Info.PlayerType);
                    current_player.AttackStrike += up_strike;
                }
            }
        }

        /// <summary>
        /// フィールド起動スキルパワーアップ
        /// </summary>
        protected void CommonFieldPowerUp(Player current_player, int up_param, Card card_obj = null)
        {
            // card_obj defaults to the owning card. The battle total rises only if that card is
            // attacking or in the bullet position, but the card's own power is always raised and
            // flagged for refresh, even outside a battle.
            Card card = ((card_obj != null) ? card_obj : Card);

            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_UPPDER_FIELD, card.gameObject, card.GetCardEffectRot(), 0.0f);
            DSM.Play("SE", "20_skill_powerup");
            UpAttackParam(current_player, up_param, card.Info);
            card.Info.AddUpPower(up_param);
            card.Info.IsUpdateParam = true;
        }

        /// <summary>
        /// フィールド起動スキルパワーダウン
        /// </summary>
        protected void CommonFieldPowerDown(Player current_player, int down_param, Card card_obj = null, bool is_effect = false)
        {
            Card card = ((card_obj != null) ? card_obj : Card);
            // is_effect defaults to false, so by default the power drops with no visual effect or
            // sound.
            if (is_effect)
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_DOWNER_FIELD, card.gameObject, card.GetCardEffectRot(), 0.0f);
                DSM.Play("SE", "21_skill_weak");
            }
            DownAttackParam(current_player, down_param, card.Info);
            card.Info.AddUpPower(-down_param);
            card.Info.IsUpdateParam = true;
        }

        /// <summary>
        /// (カードターゲット)フィールド起動スキルパワーダウン
        /// </summary>
        protected int CommonFieldPowerDownTarget(StateInfo state_info, Player current_player,Player target_player, int down_param, Card card_obj = null, bool is_effect = false)
        {
            Card card = ((card_obj != null) ? card_obj : Card);
            if (is_effect)
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_DOWNER_FIELD, card.gameObject, card.GetCardEffectRot(), 0.0f);
                DSM.Play("SE", "21_skill_weak");
            }
            // The battle totals drop by the full down_param, while the card's own power is floored
            // at 0 and the amount really removed is returned. Example: Power 3000, down 5000 gives
            // AddUpPower(-3000) and returns 3000; Power 3000, down 1000 returns 1000.
            TargetDownAttackParam(state_info, current_player,target_player, down_param, card.Info);
            int change_param = down_param;
            // Strict less-than: when Power equals down_param the else branch runs, and the card
            // still ends at 0.
            if (card.Info.Power - down_param < 0)
            {
                change_param = card.Info.Power;
                card.Info.AddUpPower(-card.Info.Power);
            }
            else
            {
                card.Info.AddUpPower(-down_param);
            }
            card.Info.IsUpdateParam = true;

            return change_param;
        }

        /// <summary>
        /// 戦闘起動スキルパワーアップ
        /// </summary>
        protected void BattleFieldPowerUp(StateInfo state_info, Player current_player, Player target_player, int up_param, Card card_obj = null)
        {
            Card card = ((card_obj != null) ? card_obj : Card);

            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_UPPDER_FIELD, card.gameObject , card.GetCardEffectRot(), 0.0f);
            DSM.Play("SE", "20_skill_powerup");
            // Uses BattleUpAttackParam, so whether the attacking or the target total rises depends
            // on the phase.
            BattleUpAttackParam(state_info, current_player, target_player, up_param, card.Info);
            card.Info.AddUpPower(up_param);
            card.Info.IsUpdateParam = true;
        }

        /// <summary>
        /// 戦闘起動スキルパワーダウン
        /// </summary>
        protected void BattleFieldPowerDown(StateInfo state_info, Player current_player, Player target_player, int down_param, Card card_obj = null, bool is_effect = false)
        {
            Card card = ((card_obj != null) ? card_obj : Card);
            if (is_effect)
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_DOWNER_FIELD, card.gameObject , card.GetCardEffectRot(), 0.0f);
                DSM.Play("SE", "21_skill_weak");
            }
            BattleDownAttackParam(state_info, current_player, target_player, down_param, card.Info);
            // Unlike CommonFieldPowerDownTarget, the card's own power is not floored here.
            card.Info.AddUpPower(-down_param);

            card.Info.IsUpdateParam = true;
        }

        /// <summary>
        /// デッキからのドロー
        /// </summary>
        protected void CommonDeckDraw( PhaseBase phase, Player current_player, Player target_player, int draw_num=1)
        {
            //デッキからカードを引く
            current_player.Deck.Draw(current_player.HandCard, draw_num);

            // After the draw, every card in the hand is renumbered so the whole hand lays out
            // again: PosIndex is its slot, PosNum is the hand size, CONTROL is cleared and MOVE is
            // set. Example: drawing 1 into a 4-card hand gives indexes 0 to 4, each with PosNum 5.
            for (int i = 0; i < current_player.HandCard.Count; ++i)
            {
                current_player.HandCard[i].PosIndex = i;
                current_player.HandCard[i].PosNum   = current_player.HandCard.Count;
                current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
            }
            //残りデッキ枚数のパラメータ更新
            Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);
            // The deck-out check runs after the deck count is shown; the phase decides what
            // follows.
            phase.CheckDeckOut(current_player, target_player);
        }

        /// <summary>
        /// タッチしているカードを取得する
        /// </summary>
        /// <returns>タッチ位置にカードがある場合は該当カード、何もない場合はnull</returns>
        protected Card GetTouchCard(Vector2 touch_pos)
        {
            // Casts from the main camera through the screen point. Only the first collider hit is
            // examined, so if it has no Card component the result is null even when a card lies
            // behind it.
            Ray ray = Camera.main.ScreenPointToRay(touch_pos);
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(ray, out hit))
            {
                Card card = hit.collider.gameObject.GetComponent<Card>();
                if (card != null)
                {
                    return card;
                }
            }
            return null;
        }

        /// <summary>
        /// 選択枠の表示切り替え
        /// </summary>
        protected void SetSelectFrame(bool enable, Card card, int index=0)
        {
            // index chooses which of Field's select frames is used. Enabling marks the card
            // SELECT, shows the frame and parents it to the card with local offset (0, -0.5, 0),
            // since SetParent keeps local values here; disabling only hides the frame and leaves
            // its parent as it was.
            if (enable)
            {
                card.Info.SetState(CardInfo.STATE.SELECT, true);
                DSM.Play("SE", "13_decide");
                Field.Instance.m_SelectFrame[index].gameObject.SetActive(true);
                Field.Instance.m_SelectFrame[index].transform.localPosition = new Vector3(0.0f, -0.5f, 0.0f);
                Field.Instance.m_SelectFrame[index].SetLayer(LayerMask.NameToLayer("BattleTop"));
                Field.Instance.m_SelectFrame[index].transform.SetParent(card.transform, false);
            }
            else
            {
                card.Info.SetState(CardInfo.STATE.SELECT, false);
                DSM.Play("SE", "14_cancel");
                Field.Instance.m_SelectFrame[index].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 山札の動きが止まっているか確認
        /// </summary>
        protected bool IsDeckMove(Player player)
        {
            // Only the first card at the DECK position is examined: an empty deck gives false, and
            // the result is true while that card still has MOVE.
            List<CardInfo> deck_list = player.Deck.GetCard(CardInfo.POSITION.DECK);
            if (deck_list.Count > 0 && deck_list[0].IsState(CardInfo.STATE.MOVE))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// カードの登場エフェクトが必要か
        /// </summary>
        protected bool IsEffectExitPos(CardInfo info)
        {
            if (info == null)
            {
                return false;
            }

            // False for null and for HERO, CHARACTER and BULLET positions; true for every other
            // position.
            if (info.Position == CardInfo.POSITION.HERO||info.Position == CardInfo.POSITION.CHARACTER||info.Position == CardInfo.POSITION.BULLET)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// パワーアップの対象かチェック
        /// </summary>
        protected bool IsPowerPlus(CardInfo up_skill_info)
        {
            // Asks each skill on the other card whether this skill's Info is its power-up target
            // and stops at the first yes.
            foreach (SkillBase skill in up_skill_info.SkillList)
            {
                if (skill.IsPowerUpTarget(Info))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 場のカードで協力表示があるかどうかチェック
        /// </summary>
        protected bool IsBulletInCooperation(Player current_player)
        {
            // True as soon as any bullet card shows cooperation; an empty bullet list gives false.
            for (int i = 0; i < current_player.BulletCard.Count; ++i)
            {
                if (current_player.BulletCard[i].IsCooperation)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 起動権を持ったプレイヤーであるかチェック
        /// </summary>
        /// <returns>起動権を持ったプレイヤーならtrue、違うならfalse</returns>
        protected bool IsActiveTurnPlayer(StateInfo state_info, Player current_player)
        {
            // Compares PlayPlayerID, whereas IsCurrentTurn compares GetCurrentPlayerID(), so the
            // two checks can give different answers.
            return state_info.PlayPlayerID == current_player.Info.ID;
        }

        /// <summary>
        /// 自分が操作するプレイヤーであるかチェック
        /// </summary>
        /// <returns>起動権を持ったプレイヤーならtrue、違うならfalse</returns>
        protected bool IsOperationPlayer(StateInfo state_info, Player current_player)
        {
            // Same as IsActiveTurnPlayer, but the player must also report IsOperationPlayer().
            return state_info.PlayPlayerID == current_player.Info.ID && current_player.IsOperationPlayer();
        }

        
        /// <summary>
        /// ライフスタックの並びをランダムにシャッフル
        /// </summary>
        protected void LifeShuffle(Player current_player)
        {
            // Each slot i is swapped with a random slot from the whole range, which can be i
            // itself. Example: A,B,C with random 2 at i=0 becomes C,B,A, then i=1 and i=2 swap
            // again.
            int card_num = current_player.LifeCard.Count;
            for (int i = 0; i < card_num; i++)
            {
                int rand_num = UnityEngine.Random.Range(0, card_num);  //ランダムで場のカードの位置交換

                CardInfo tmp_info = current_player.LifeCard[i];
                current_player.LifeCard[i] = current_player.LifeCard[rand_num];
                current_player.LifeCard[rand_num] = tmp_info;
            }

            // ポジションの割り振り直し
            for (int i = 0; i < card_num; i++)
            {
                // PosIndex is rewritten afterwards so every life card's index matches its new
                // slot.
                current_player.LifeCard[i].PosIndex = i;
            }

        }
        /// <summary>
        /// 繰り返しなしの乱数を生成 
        /// </summary>
        /// <param name="range_max_num">乱数の生成範囲 0から入力数まで</param>
        /// <param name="select_num">何回生成するか</param>
        /// <returns>生成した乱数リスト</returns>
        public int[] RandomSelectIndex(int range_max_num, int select_num)
        {
            // Partial Fisher-Yates: each pick comes from the part of rand1 not yet used, and the
            // picked value is swapped to the end of that part so it cannot come up again. Values
            // stay distinct while select_num is at most range_max_num. Example: range 5, select 2,
            // first pick index 1 gives 1 and leaves [0,4,2,3,1]; the second pick comes from 0, 4,
            // 2 and 3.
            int[] ret_val = new int[select_num];  //戻り値として返す配列 [各数字]

            int[] rand1;
            rand1 = new int[range_max_num];

            //目的の範囲内の数字を配列に入れる
            for (int i = 0; i < range_max_num; i++)
            {
                rand1[i] = i;
            }

            for (int i = 0; i < select_num; i++)
            {
                int rand_count = range_max_num - i;//ランダムで選ぶ幅
                int rand = UnityEngine.Random.Range(0, rand_count);  //ランダムで選択
                ret_val[i] = rand1[rand];  //切り取ったランダム値が入っているので一旦結果に突っ込む

                //値(数字)の交換 
                int tmp = rand1[rand];
                rand1[rand] = rand1[rand_count - 1];
                rand1[rand_count - 1] = tmp;

            }

            return ret_val;
        }

        

        /// <summary>
        /// 相手の選択時間を開始
        /// </summary>
        protected void OpponentSelectIn(Player current_player, Player target_player, bool is_coop_after=false)
        {
            // The opponent gets Defines.OPPONENT_ALLOTTED_TIME, plus 5 when is_coop_after is set
            // and current_player holds the active turn per the stored StateInfo.
            int at_time = Defines.OPPONENT_ALLOTTED_TIME;
            if (is_coop_after && IsActiveTurnPlayer(StateInfo, current_player))
            {
                at_time += 5;
            }
            ChessClock.Instance.SetOpponentTime(target_player.HeroCard.PlayerType, at_time);

            // The acting side shows the enemy telop text, hides the telop window and disables the
            // next button; the other side just clears the telop text.
            if (IsActiveTurnPlayer(StateInfo,current_player))
            {
                Field.Instance.m_FieldUI.SetTelopText(StringTable.Instance.GetText("Phase_enemy_00"));
                Field.Instance.m_FieldUI.SetTelopWindowEnable(false);
                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
            }
            else
            {
                Field.Instance.m_FieldUI.SetTelopText(string.Empty);
            }
            // Open give-up and card-detail dialogs are closed and the shared common state returns
            // to NONE, so no dialog stays open while the opponent chooses.
            if (!Field.Instance.m_GiveupConfirm.IsClosed())
            {
                Field.Instance.m_GiveupConfirm.CloseAll(null);
                PhaseBase.m_CommonState = PhaseBase.COMMON_STATE.NONE;
            }

            if (!Field.Instance.m_CanvasCardDetail.IsClosed())
            {
                Field.Instance.m_CanvasCardDetail.Close(null);
                PhaseBase.m_CommonState = PhaseBase.COMMON_STATE.NONE;
            }
            
            // The target player is shown as the active player last, after the timer and dialogs
            // are settled.
            Field.Instance.m_FieldUI.ChangeActivePlayer(target_player.HeroCard.PlayerType, current_player.HeroCard.PlayerType);
        }

        /// <summary>
        /// 相手の選択時間を終了
        /// </summary>
        protected void OpponentSelectEnd(Player current_player, Player target_player)
        {
            // Reverses OpponentSelectIn: stops the opponent's clock, restores the telop for
            // whichever side is acting, then hands the active-player display back to
            // current_player.
            ChessClock.Instance.EndOpponentTime(target_player.HeroCard.PlayerType);
            if (IsActiveTurnPlayer(StateInfo, current_player))
            {
                Field.Instance.m_FieldUI.SetTelopText(string.Empty);
                Field.Instance.m_FieldUI.SetTelopWindowEnable(true);
            }
            else
            {
                Field.Instance.m_FieldUI.SetTelopText(StringTable.Instance.GetText("Phase_enemy_00"));
                Field.Instance.m_FieldUI.SetTelopWindowEnable(false);
                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
            }
            Field.Instance.m_FieldUI.ChangeActivePlayer( current_player.HeroCard.PlayerType, target_player.HeroCard.PlayerType);
        }

        protected void RegisterBanSkill(Player player)
        {
            // No duplicate check: registering twice adds two entries, and since List.Remove
            // deletes only the first match, one DeleteBanSkill leaves IsExistBanSkill still true.
            player.BanSkillList.Add(ID);
        }

        protected void DeleteBanSkill(Player player)
        {
            if (IsExistBanSkill(player))
            {
                player.BanSkillList.Remove(ID);
            }
        }

        protected bool IsExistBanSkill(Player player)
        {
            // Compares each entry with ID by string equality; an empty list gives false.
            return player.BanSkillList.Exists((string ban_id) => { return ban_id == ID; });
        }
    }
}
