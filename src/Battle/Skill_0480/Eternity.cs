/*
 * Runs a continuous effect that lowers by one the cost of each hand card matching a character ID,
 * while the skill stays enabled. ExecutedList tracks each card by UID. IsExecute is polled to
 * remove the discount from cards that left the hand, reapply it to cards that came back, and queue
 * newly seen cards as EXEC_WAIT. Start applies the discount to those queued cards. Stop, which
 * also runs at turn end, restores every active discount and clears the tracking.
 */
using UnityEngine;
namespace Battle.Skill_0480 {
  public class Eternity : SkillBase {
    /// <summary>
    /// Per-card states: EXEC_WAIT is queued for a discount, RUN is discounted, and END has had its
    /// discount removed.
    /// </summary>
    public enum EXEC_STATE { NONE = 0, EXEC_WAIT, RUN, END, }

    /// <summary>
    /// NONE means the skill has never run, EXEC means it is active, and END blocks reactivation
    /// until Reset.
    /// </summary>
    private enum STATE {
      NONE = 0,
      EXEC,
      END,
    }
    private readonly string TARGET_CHARA_ID = "メタルクウラ";
    private STATE m_State = STATE.NONE;
    /// <summary>
    /// Cleared on each IsExecute and set by Start only on the first activation, so the effect plays
    /// once rather than on every newly added card.
    /// </summary>
    private bool m_IsEffect = false;
    public Eternity() {

    }
    public static SkillBase Create() {
      return new Eternity();
    }
    public override SKILL_TYPE GetSkillType() {
      return SkillBase.SKILL_TYPE.ETERNITY;
    }
    public override bool IsPlayEffect() {
      return this.m_IsEffect;
    }
    public override void PlaySkillEffect() {
      EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0f, 0f, 0f), 0f);
    }

    public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player) {
      this.m_IsEffect = false;
      if(this.m_State == STATE.NONE || this.m_State == STATE.EXEC) {
        if(!this.IsEnableSkill(current_player, target_player)) {
          return false;
        }
        // At turn end, Stop gives back every discount before the skill reports that it is not
        // executing.
        if(this.IsEndTurn(state_info)) {
          this.Stop();
          return false;
        }
        for(int i = 0; i < this.ExecutedList.Count; i++) {
          switch(this.ExecutedList[i].State) {
          case (int)EXEC_STATE.RUN:
            //発動中に手札から移動していたらコストを戻す
            if(this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.HAND) {
              this.ExecutedList[i].CardInfo.Cost++;
              this.ExecutedList[i].CardInfo.IsUpdateParam = true;
              this.ExecutedList[i].State = (int)EXEC_STATE.END;
            }
            break;
          case (int)EXEC_STATE.END:
            if(this.ExecutedList[i].CardInfo.Position == CardInfo.POSITION.HAND) {
              this.ExecutedList[i].CardInfo.Cost--;
              this.ExecutedList[i].CardInfo.IsUpdateParam = true;
              this.ExecutedList[i].State = (int)EXEC_STATE.RUN;
            }
            break;
          }
        }
        bool is_add = false;
        for(int i = 0; i < current_player.HandCard.Count; i++) {
          if(CardTable.IsContainChar(current_player.HandCard[i].CharaID, this.TARGET_CHARA_ID)) {
            //リストコンテインチェック
            bool is_skip = false;
            for(int j = 0; j < this.ExecutedList.Count; j++) {
              // The UID check keeps a card from being queued twice while it stays in ExecutedList.
              if(current_player.HandCard[i].UID == this.ExecutedList[j].CardInfo.UID) {
                is_skip = true;
              }
            }
            if(!is_skip) {
              var info = new SkillBase.ExecutedInfo();
              info.State = (int)EXEC_STATE.EXEC_WAIT;
              info.CardInfo = current_player.HandCard[i];
              this.ExecutedList.Add(info);
              is_add = true;
            }
          }
        }
        // True when a new card needs a discount, or on the very first activation even with no
        // matching cards.
        return is_add || this.m_State == STATE.NONE;
      }
      return false;
    }
    /// <summary>
    /// Discounts only EXEC_WAIT entries. It always returns false, so no Update follows.
    /// </summary>
    public override bool Start(Player current_player, Player target_player, PlayLogInfo log) {
      if(this.m_State == STATE.NONE || this.m_State == STATE.EXEC) {
        this.m_IsEffect = (this.m_State == STATE.NONE);
        for(int i = 0; i < this.ExecutedList.Count; i++) {
          if(this.ExecutedList[i].State == (int)EXEC_STATE.EXEC_WAIT) {
            this.ExecutedList[i].CardInfo.Cost--;
            this.ExecutedList[i].CardInfo.IsUpdateParam = true;
            this.ExecutedList[i].State = (int)EXEC_STATE.RUN;
          }
        }
        this.m_State = STATE.EXEC;
      }
      return false;
    }
    public override void Stop() {
      for(int i = 0; i < this.ExecutedList.Count; i++) {
        if(this.ExecutedList[i].State == (int)EXEC_STATE.RUN) {
          this.ExecutedList[i].CardInfo.Cost++;
          this.ExecutedList[i].CardInfo.IsUpdateParam = true;
          this.ExecutedList[i].State = (int)EXEC_STATE.END;
        }
      }
      // Clears the list after the restore loop, so a later activation starts tracking from
      // scratch; Reset also returns the state to NONE so the skill can activate again.
      this.ExecutedList.Clear();
      this.m_State = STATE.END;
    }
    public override void Reset() {
      this.Stop();
      this.m_State = STATE.NONE;
    }
  }
}
