/*
 * A placement skill: when the owner's hero has colour string "3" and the Furiza-army feature, and
 * this card entered play from hand, it moves up to two life cards to hand. IsExecute advances NONE
 * to PLACE and then PLACE_EXEC, Start begins the LifeDrawToHand flow, and Update polls that flow
 * until END. Automatic only configures DefaultKOLifeDrawPlace.
 */
using UnityEngine;

namespace Battle.Skill_NA_0147
{
    // 配置：ヒーローが紫のフリーザ軍の時、手札から場に出たならライフを2枚まで手札に加える。
    public class Place : DefaultPlace
    {
        /// <summary>
        /// Upper bound on life cards moved to hand; Start lowers it to the remaining life count.
        /// </summary>
        private const int LIFE_NUM = 2;

        // スキルロジックのステートマシーン
        private enum STATE
        {
            NONE = 0,           // スキル実行前
            PLACE,              // 配置
            PLACE_EXEC,         // スキル実行配置
            LIFE_TO_HAND,       // ライフを手札へ
            END,
        }

        private STATE m_State = STATE.NONE;
        private Player m_CurrentPlayer = null;

        /// <summary>
        /// Flow that performs the actual life-to-hand move; started in Start and polled in Update.
        /// </summary>
        LifeDrawToHand m_LifeDrawToHand = new LifeDrawToHand();

        StateInfo m_StateInfo = null;	// ステートインフォ

        public Place()
        {

        }

        public static SkillBase Create()
        {
            return new Place();
        }

        // スキルの実行条件チェック
        protected override bool IsSkillExecute()
        {
            // Same gates as IsExecute's placement path, checked against the stored player.
            if (IsPlaceSkill(StateInfo) == false)
            {
                return false;
            }

            if (IsPlaceCheck(m_CurrentPlayer) == false)
            {
                return false;
            }

            return true;
        }

        // エフェクトを表示させる演出を待っているかのチェック
        protected override bool IsPlayEffectState()
        {
            return (m_State != STATE.NONE);
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            m_StateInfo = state_info;

            if (m_State == STATE.NONE)
            {
                // 配置オートスキルの確認
                if (IsPlaceSkill(state_info) == false)
                {
                    return false;
                }
                if (current_player.HeroCard.Color != "3")
                {
                    return false;
                }
                if (CardTable.IsFeatureFurizaGun(current_player.HeroCard.FeatureID) == false)
                {
                    return false;
                }

                // PLACE is set before the hand check; if the card did not come from hand, the
                // state stays PLACE and later calls return false until Stop or Reset.
                m_State = STATE.PLACE;
                if (IsPlaceCheck(current_player) == true)
                {
                    m_State = STATE.PLACE_EXEC;
                    // ターン毎に1回をFlagにしない
                    return true;
                }
                return false;
            }

            // While PLACE_EXEC waits for Start, repeated calls keep returning the hand check.
            if (m_State == STATE.PLACE_EXEC)
            {
                return IsPlaceCheck(current_player);
            }
            return false;
        }

        /// <summary>
        /// Only the card's previous position matters; the player argument is not read.
        /// </summary>
        private bool IsPlaceCheck(Player current_player)
        {
            // 配置されている？
            if (Info.PrePosition != CardInfo.POSITION.HAND)
            {
                return false;
            }

            return true;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;
            if (m_State == STATE.PLACE_EXEC)
            {
                PlayLogInfo = log;
                // The draw count is capped by remaining life: 5 life cards draw 2, 1 draws 1, 0
                // starts the flow with 0.
                m_State = STATE.LIFE_TO_HAND;

                // ライフを2枚まで手札へ
                m_LifeDrawToHand.StartFlow(Mathf.Min(current_player.LifeCard.Count, LIFE_NUM));
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.LIFE_TO_HAND:
                    if (m_LifeDrawToHand.UpdateFlow(phase, current_player, target_player))
                    {
                        m_State = STATE.END;
                    }
                    break;

                case STATE.END:
                    is_end = true;
                    break;
            }
            return is_end;
        }

        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }

        /// <summary>
        /// Jumps straight to END so the next Update finishes without drawing.
        /// </summary>
        public override void AlreadyDone()
        {
            m_State = STATE.END;
        }
    }

    public class Automatic : DefaultKOLifeDrawPlace
    {
        public Automatic()
        {

        }

        /// <summary>
        /// Create supplies the base's settings: life draw 2, target cost 4, a target character ID,
        /// colour "3" and the preferred system number "138".
        /// </summary>
        public static SkillBase Create()
        {
            Automatic pSkill = new Automatic();
            pSkill.SetLifeDrawNum(2);
            pSkill.SetTargetCost(4);
            pSkill.SetTargetCharaId("ブロリー：Br");
            pSkill.SetTargetColor("3");
            pSkill.SetPreferentiallySysId("138");	//優先的に選択するシステム番号

            return pSkill;
        }
    }
}
