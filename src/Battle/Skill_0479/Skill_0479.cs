/*
 * Defines two skills for one card. Attack only passes fixed values to DefaultAttack. Evolution
 * first lets the player return up to two drop-zone cards matching a character ID to the hand, and
 * then starts the base evolution flow. Its own sub-state machine advances on every Update, and
 * base.Update is always called afterward, so the two machines run side by side. The choice travels
 * in PlayLogInfo.Param, where the local UI, SetAILog for an AI player, or the received log fills
 * it. GetEvaluationDataList scores for the AI whether to use the skill.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Battle.Skill_0479 {
  public class Attack : DefaultAttack {
    private const int DRAW_PARAM = 1;
    private const int POWER_UP_PARAM = 5000;
    public Attack() {

    }
    public static SkillBase Create() {
      var obj = new Attack();
      // Sets a draw of 1, a power boost of 5000 and a LEADER target, with draws going to the hand.
      obj.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
      return obj;
    }
  }

  public class Evolution : DefaultEvolution {
    /// <summary>
    /// Param slot 3 holds the pick count, and slots 4 and 5 hold the drop-zone PosIndex of up to
    /// two picked cards.
    /// </summary>
    public enum SKILL_PARAM_0479 { SELECT_CHARACTER_NUM = 3, SELECT_CHARACTER_INDEX = 4, }

    private const int LIFE_BORDER = 3;
    /// <summary>
    /// Sets the size of m_SelectCard and the span of index slots starting at
    /// SELECT_CHARACTER_INDEX.
    /// </summary>
    private const int SELECT_NUM = 2;
    public enum SUB_STATE {
      FADE = 0,
      SELECT,
      SELECT_OUT,
      CONNECT_WAITING,
      FOCUS_UP,
      FOCUS_WAIT,
      HAND_MOVE,
      HAND_MOVE_WAIT,
      EVOLUTION,
      EVOLUTION_WAIT,
    }
    /// <summary>
    /// FADE is the entry sub-state. EVOLUTION_WAIT has no case, so once reached only base.Update
    /// moves things on.
    /// </summary>
    private SUB_STATE m_SubState = SUB_STATE.FADE;
    Card[] m_SelectCard = new Card[SELECT_NUM];
    private int m_SelectNum = 0;
    private int m_MoveIndex = 0;
    public Evolution() {

    }
    public static SkillBase Create() {
      var obj = new Evolution();
      obj.SetParam(LIFE_BORDER, 0, TYPE.HAND);
      return obj;
    }

    public override bool IsPlayEffect() {
      // Reports true only in the two entry paths, FADE and CONNECT_WAITING.
      return this.m_SubState == SUB_STATE.FADE || this.m_SubState == SUB_STATE.CONNECT_WAITING;
    }
    public override bool IsRunning(Player current_player, Player target_player) {
      // Busy while either machine is away from its idle value, meaning the sub-state is not FADE
      // or the base state is not NONE.
      if(this.m_SubState != SUB_STATE.FADE || this.m_State != STATE.NONE) {
        return true;
      }
      return false;
    }
    /// <summary>
    /// From NONE only, it creates a new EvolutionFlow, keeps the log, and lets SetAILog fill the
    /// selection for an AI player before any Update reads it.
    /// </summary>
    public override bool Start(Player current_player, Player target_player, PlayLogInfo log) {
      if(this.m_State == STATE.NONE) {
        this.m_EvolutionFlow = new PhaseBase.EvolutionFlow();
        this.PlayLogInfo = log;
        this.SetAILog(current_player, target_player, log);
        this.IsReady = false;
        this.m_MoveIndex = 0;
        this.m_State = STATE.DRAW;
        return true;
      }
      return false;
    }
    public override bool Update(PhaseBase phase, Player current_player, Player target_player) {
      switch(this.m_SubState) {
      case SUB_STATE.FADE:
        // Puts the base state back to NONE while the retrieval runs. It is set to EVOLUTION only
        // when the retrieval has finished.
        this.m_State = STATE.NONE;
        phase.SetActiveChoice(false);
        // With an empty drop zone there is nothing to choose. The playing side writes a count of 0
        // and -1 indices, and both sides go straight to EVOLUTION.
        if(current_player.DropCard.Count > 0) {
          // Only the side that owns the play opens the selection UI. The other side reads the
          // choice from the log it received in Start.
          if(PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo)) {
            Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
            Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
  
            Field.Instance.m_SelectCardListFlow.TypeClear();
            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
            Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
            Field.Instance.m_SelectCardListFlow.MinNum = 0;
            Field.Instance.m_SelectCardListFlow.AddTargetCharaID("メタルクウラ", SELECT_NUM);
            Field.Instance.m_HandScrollList.End();
            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
            Field.Instance.m_SelectCardListFlow.In(phase, current_player, this.Info.PlayerType, CardInfo.POSITION.DROP);
            this.m_SubState = SUB_STATE.SELECT;
          }
          else {
            this.m_SubState = SUB_STATE.CONNECT_WAITING;
          }
        }
        else {
          if(PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo)) {
            this.PlayLogInfo.Param[(int)SKILL_PARAM_0479.SELECT_CHARACTER_NUM] = 0;
            for(int i = 0; i < SELECT_NUM; i++) {
              this.PlayLogInfo.Param[(int)SKILL_PARAM_0479.SELECT_CHARACTER_INDEX + i] = -1;
            }
          }
          this.m_SubState = SUB_STATE.EVOLUTION;
        }
        break;
      case SUB_STATE.SELECT:
        if(ChessClock.Instance.IsStop()) {
          ChessClock.Instance.CountStart(this.Info.PlayerType);
        }
        if(Field.Instance.m_SelectCardListFlow.Update()) {
          ChessClock.Instance.StopTime();

          Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
          // The close callback records the count and each picked card's PosIndex, then moves to
          // FOCUS_UP. Readers use only as many index slots as the count says.
          Field.Instance.m_SelectCardListFlow.Out(() => {
            this.PlayLogInfo.Param[(int)SKILL_PARAM_0479.SELECT_CHARACTER_NUM] = 0;
            this.PlayLogInfo.Param[(int)SKILL_PARAM_0479.SELECT_CHARACTER_INDEX] = -1;
            this.m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
            this.PlayLogInfo.Param[(int)SKILL_PARAM_0479.SELECT_CHARACTER_NUM] = this.m_SelectNum;
            for(int i = 0; i < this.m_SelectNum; i++) {
              this.m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
              this.PlayLogInfo.Param[(int)SKILL_PARAM_0479.SELECT_CHARACTER_INDEX + i] = this.m_SelectCard[i].Info.PosIndex;
            }
            this.m_SubState = SUB_STATE.FOCUS_UP;
          });
          this.m_SubState = SUB_STATE.SELECT_OUT;
        }
        break;
      case SUB_STATE.CONNECT_WAITING:
        phase.SetActiveChoice(false);
        // Clamps the count into 0..2, so a count of 5 becomes 2. An out-of-range index cuts the
        // list short; for example indices 1 and 9 with 4 drop cards give m_SelectNum 1.
        this.m_SelectNum = Mathf.Clamp(this.PlayLogInfo.Param[(int)SKILL_PARAM_0479.SELECT_CHARACTER_NUM], 0, SELECT_NUM);
        if(this.m_SelectNum > 0) {
          for(int i = 0; i < this.m_SelectNum; i++) {
            int index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0479.SELECT_CHARACTER_INDEX + i];
            if(index < 0 || index >= current_player.DropCard.Count) {
              this.m_SelectNum = i;
              break;
            }
            this.m_SelectCard[i] = current_player.DropCard[index].Card;
          }
          this.m_SubState = SUB_STATE.FOCUS_UP;
        }
        else {
          this.m_SubState = SUB_STATE.EVOLUTION;
        }
        break;
      case SUB_STATE.FOCUS_UP:
        if(this.m_SelectNum > 0) {
          // Resets the card's skills, takes control of it, marks it as HAND and tweens it forward.
          // The tween's callback advances to HAND_MOVE, and FOCUS_WAIT idles until then.
          m_SelectCard[this.m_MoveIndex].Info.SkillReset();
          m_SelectCard[this.m_MoveIndex].Info.SetState(CardInfo.STATE.CONTROL, true);
          m_SelectCard[this.m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
          m_SelectCard[this.m_MoveIndex].SetMoveTween(new Vector3(0f, 0f, -300f), 0.5f, 0f, true, () => {
            this.m_SubState = SUB_STATE.HAND_MOVE;
          });
          m_SelectCard[this.m_MoveIndex].SetRotateTween(new Vector3(0f, 0f, 0f), 0.5f);
          m_SelectCard[this.m_MoveIndex].SetScaleTween(new Vector3(1f, 1f, 1f), 0.5f);
          this.m_SubState = SUB_STATE.FOCUS_WAIT;
        }
        else {
          this.m_SubState = SUB_STATE.EVOLUTION;
        }
        break;
      case SUB_STATE.HAND_MOVE:
        Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
        // Appends the card to the hand and renumbers every hand card with its list position and
        // the new count, setting MOVE so the layout animates. It then trims the drop list by
        // position and refreshes the drop counter.
        current_player.AppendList(current_player.HandCard, m_SelectCard[this.m_MoveIndex].Info);
        for(int j = 0; j < current_player.HandCard.Count; j++) {
          current_player.HandCard[j].PosIndex = j;
          current_player.HandCard[j].PosNum = current_player.HandCard.Count;
          current_player.HandCard[j].SetState(CardInfo.STATE.CONTROL, false);
          current_player.HandCard[j].SetState(CardInfo.STATE.MOVE, true);
        }
        current_player.TrimList(current_player.DropCard, CardInfo.POSITION.DROP);
        Field.Instance.DropParamUpdate(current_player.DropCard.Count, this.Info.PlayerType);
        this.m_SubState = SUB_STATE.HAND_MOVE_WAIT;
        break;
      case SUB_STATE.HAND_MOVE_WAIT:
        // Waits until no hand card at all is moving, not just the new one. It then handles the
        // next pick, or goes to EVOLUTION after the last.
        bool is_hand_move = false;
        for(int i = 0; i < current_player.HandCard.Count; i++) {
          if(current_player.HandCard[i].IsState(CardInfo.STATE.MOVE)) {
            is_hand_move = true;
            break;
          }
        }
        if(!is_hand_move) {
          this.m_MoveIndex++;
          if(this.m_MoveIndex >= this.m_SelectNum) {
            this.m_SubState = SUB_STATE.EVOLUTION;
          }
          else {
            this.m_SubState = SUB_STATE.FOCUS_UP;
          }
        }
        break;
      case SUB_STATE.EVOLUTION:
        // Hands control to the base evolution flow.
        this.m_State = STATE.EVOLUTION;
        this.m_SubState = SUB_STATE.EVOLUTION_WAIT;
        break;
      }
      // Runs on every frame whatever the sub-state, and its result is this method's result.
      return base.Update(phase, current_player, target_player);
    }
    public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList(Player ai_player, Player target_player, bool is_last) {
      var evalation_list = new List<ThinkingRoutineBase.EvaluationData>();
      //自分のターンかどうか
      if(this.StateInfo != null && ai_player.Info.ID == this.StateInfo.GetCurrentPlayerID() && this.StateInfo.Phase == StateInfo.PHASE.MAIN) {
        var data = new ThinkingRoutineBase.EvaluationData();
        data.SetDefault(ai_player);
        data.card_point = -4.5f;
        // With 4 or more energy it adds 2.2, plus 0.5 for each energy card above 4, counting at
        // most 2 extra; for example 6 energy adds 3.2.
        if(ai_player.EnergyCard.Count >= 4) {
          //エネルギーが4以上なら、発動したい
          data.card_point += 2.2f;
          var e_value = ai_player.EnergyCard.Count - 4;
          if(e_value > 0) {
            if(e_value > 2) {
              e_value = 2;
            }
            data.card_point += (0.5f * e_value);
          }
        }
        var h_count = 0;
        for(int i = 0; i < ai_player.HandCard.Count; i++) {
          //手札にメタルクウラがあったら、発動したい
          if(CardTable.IsContainChar(ai_player.HandCard[i].CharaID, "メタルクウラ")) {
            h_count++;
          }
        }
        if(h_count >= 2) {
          data.card_point += 1f;
        }
        var d_count = 0;
        for(int i = 0; i < ai_player.DropCard.Count; i++) {
          //ドロップにメタルクウラがあったら、発動したい
          if(CardTable.IsContainChar(ai_player.DropCard[i].CharaID, "メタルクウラ")) {
            d_count++;
          }
        }
        if(d_count >= 2) {
          data.card_point += 1f;
        }

        //相手のライフが3以下なら、発動したい
        if(target_player.LifeCard.Count <= 3) {
          data.card_point++;
        }
        //相手のライフが6以上なら、発動したくない
        else if(target_player.LifeCard.Count >= 6) {
          data.card_point -= 2;
        }
        else {
          var l_value = target_player.LifeCard.Count - 3;
          if(l_value > 0) {
            data.card_point -= (0.1f * l_value);
          }
        }
        //自分のライフが2以下なら、使いたい
        if(ai_player.LifeCard.Count <= 2) {
          // Own life of 2 or less replaces the whole sum with 5.
          data.card_point = 5f;
        }
        evalation_list.Add(data);
      }
      //アタックに対する行動
      else if(target_player.AttackCard != null && target_player.TargetCard != null && target_player.TargetCard.Position == CardInfo.POSITION.HERO) {
        //相手のアタックでライフクリアになるなら実行
        var clear_num = ai_player.LifeCard.Count - target_player.AttackCard.Strike;
        if(clear_num <= 0) {
          var data = new ThinkingRoutineBase.EvaluationData();
          data.SetDefault(ai_player);
          data.card_point = 5f;
          evalation_list.Add(data);
        }
      }
      return evalation_list;
    }

    /// <summary>
    /// Runs only for an AI that owns the play. It scans the drop zone in order and records the
    /// PosIndex of the first two matching cards, which CONNECT_WAITING then uses as DropCard
    /// indices; for example matches at positions 1, 3 and 6 store 1 and 3 with a count of 2.
    /// </summary>
    private void SetAILog(Player current_player, Player target_player, PlayLogInfo log) {
      if(log.LogStateInfo.PlayPlayerID == current_player.Info.ID && current_player.IsAI()) {
        var max_num = 0;
        for(int i = 0; i < current_player.DropCard.Count; i++) {
          if(CardTable.IsContainChar(current_player.DropCard[i].CharaID, "メタルクウラ")) {
            log.Param[(int)SKILL_PARAM_0479.SELECT_CHARACTER_INDEX + max_num] = current_player.DropCard[i].PosIndex;
            max_num++;
            if(max_num == SELECT_NUM) {
              break;
            }
          }
        }
        log.Param[(int)SKILL_PARAM_0479.SELECT_CHARACTER_NUM] = max_num;
      }
    }
  }
}
