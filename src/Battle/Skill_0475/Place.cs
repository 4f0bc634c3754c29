/*
 * Runs a place skill as a per-frame state machine. The skill lets the acting player move at most
 * one deck card that matches a target character ID into the hand, and then shuffles the deck.
 * IsExecute arms the skill from NONE to PLACE_EXEC. Start sends the player named by PlayPlayerID
 * to the local selection (SELECT_IN), and any other player to CONNECT_WAITING, which waits for a
 * skill log. Update then walks through selection, focus tween, move into the hand and the final
 * shuffle, and returns true only when finished. Both sides share the choice through
 * PlayLogInfo.Param slots, so the waiting side rebuilds the same cards from deck indices.
 */
using UnityEngine;
namespace Battle.Skill_0475 {
  public class Place : DefaultPlace {
    /// <summary>
    /// Values are indices into PlayLogInfo.Param: slot 3 holds how many cards were chosen, and slot
    /// 4 onward holds each chosen card's deck PosIndex.
    /// </summary>
    public enum SKILL_PARAM_0475 { SELECT_DECK_NUM = 3, SELECT_DECK_INDEX_1 = 4, SELECT_DECK_INDEX_2 = 5, }

    /// <summary>
    /// Sets the size of m_SelectCard and how many index slots are written or read, so raising it
    /// needs a matching run of Param slots starting at SELECT_DECK_INDEX_1.
    /// </summary>
    private const int SELECT_NUM = 1;
    private const int HEAD_DRAW_NUM = 5;
    private const int ENERGY_NUM = 3;
    /// <summary>
    /// DECK_SELECT_OUT and DECK_FOCUS_WAIT have no case in Update, so the machine idles in them
    /// until a UI or tween callback moves it on.
    /// </summary>
    private enum STATE {
      NONE = 0,
      PLACE,
      PLACE_EXEC,
      SELECT_IN,
      DECK_SELECT,
      DECK_SELECT_OUT,
      DECK_MOVE,
      DECK_FOCUS,
      DECK_FOCUS_WAIT,
      CONNECT_WAITING,
      EXEC,
    }
    private STATE m_State = STATE.NONE;
    private string[] TARGET_CHARA_ID = { "ベジータ" };
    private Player m_CurrentPlayer = null;
    private StateInfo m_StateInfo = null;
    /// <summary>
    /// Only the first m_SelectNum entries are valid for the current run; entries beyond that can
    /// still hold cards from an earlier run.
    /// </summary>
    Card[] m_SelectCard = new Card[SELECT_NUM];
    private int m_SelectNum = 0;
    private int m_MoveIndex = 0;
    private bool m_IsAiLogSent = false;
    public Place() {
    }
    public static SkillBase Create() {
      return new Place();
    }
    /// <summary>
    /// Needs a place play, a hero card that passes the feature check, and at least ENERGY_NUM (3)
    /// energy cards; with 2 energy cards it returns false. It reads m_CurrentPlayer, which Start
    /// assigns.
    /// </summary>
    protected override bool IsSkillExecute() {
      if(!IsPlaceSkill(this.StateInfo)) {
        return false;
      }
      if(!CardTable.IsFeatureSaiyajin(this.m_CurrentPlayer.HeroCard.FeatureID)) {
        return false;
      }
      if(this.m_CurrentPlayer.EnergyCard.Count < ENERGY_NUM) {
        return false;
      }
      return true;
    }
    protected override bool IsPlayEffectState() {
      return true;
    }
    /// <summary>
    /// Once armed, it keeps returning true while in PLACE_EXEC so that repeated polls before Start
    /// agree, and it returns false in any later state so it cannot rearm during a run.
    /// </summary>
    public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player) {
      if(this.m_State == STATE.NONE) {
        if(!IsPlaceSkill(state_info)) {
          return false;
        }
        this.m_State = STATE.PLACE_EXEC;
        this.m_StateInfo = state_info;
        return true;
      }
      else if(this.m_State == STATE.PLACE_EXEC) {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Only the player whose ID matches the recorded PlayPlayerID chooses. The other side waits for
    /// the log. It returns false unless IsExecute armed the skill.
    /// </summary>
    public override bool Start(Player current_player, Player target_player, PlayLogInfo log) {
      this.m_CurrentPlayer = current_player;
      if(this.m_State == STATE.PLACE_EXEC) {
        this.m_MoveIndex = 0;
        this.m_IsAiLogSent = false;
        this.m_State = (this.m_StateInfo.PlayPlayerID == current_player.Info.ID) ? STATE.SELECT_IN : STATE.CONNECT_WAITING;
        return true;
      }
      return false;
    }
    public override bool Update(PhaseBase phase, Player current_player, Player target_player) {
      bool is_finish = false;
      switch(this.m_State) {
      case STATE.SELECT_IN:
        Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
        Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

        // Each run starts a fresh log from the stored state info, so no Param values carry over
        // from a previous use.
        this.PlayLogInfo = new PlayLogInfo(this.m_StateInfo);
        this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
        Field.Instance.m_SelectCardListFlow.TypeClear();
        Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
        Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
        Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
        // MinNum 0 lets the player choose nothing. In that case m_SelectNum is 0, DECK_FOCUS goes
        // straight to EXEC, and the run only shuffles.
        Field.Instance.m_SelectCardListFlow.MinNum = 0;
        Field.Instance.m_SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;
        Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
        for(int char_index = 0; char_index < TARGET_CHARA_ID.Length; char_index++) {
          Field.Instance.m_SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID[char_index], SELECT_NUM);
        }
        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
        Field.Instance.m_SelectCardListFlow.In(phase, current_player, this.Info.PlayerType, CardInfo.POSITION.DECK);
        this.m_State = STATE.DECK_SELECT;
        break;
      case STATE.DECK_SELECT:
        // The clock runs only while the player is deciding, and it is stopped as soon as the
        // selection list reports completion.
        if(ChessClock.Instance.IsStop()) {
          ChessClock.Instance.CountStart(this.Info.PlayerType);
        }
        if(Field.Instance.m_SelectCardListFlow.Update()) {
          ChessClock.Instance.StopTime();

          Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
          // This callback runs when the list finishes closing. Until then the state is
          // DECK_SELECT_OUT, which Update ignores.
          Field.Instance.m_SelectCardListFlow.Out(() => {
            // Clears the count and every index slot before writing, so a log with fewer picks
            // never carries stale indices.
            this.PlayLogInfo.Param[(int)SKILL_PARAM_0475.SELECT_DECK_NUM] = 0;
            for(int i = 0; i < SELECT_NUM; i++) {
              this.PlayLogInfo.Param[(int)SKILL_PARAM_0475.SELECT_DECK_INDEX_1 + i] = -1;
            }
            this.m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
            this.PlayLogInfo.Param[(int)SKILL_PARAM_0475.SELECT_DECK_NUM] = this.m_SelectNum;
            for(int i = 0; i < this.m_SelectNum; i++) {
              m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
              Debug.Log("SetLogIndex:" + this.m_SelectCard[i].Info.PosIndex);
              // Stores the card's deck PosIndex, which the waiting side looks up in its own deck
              // list in CONNECT_WAITING.
              this.PlayLogInfo.Param[(int)SKILL_PARAM_0475.SELECT_DECK_INDEX_1 + i] = this.m_SelectCard[i].Info.PosIndex;
            }
            PlayLog.Instance.AddLog(this.PlayLogInfo);

            this.m_State = STATE.DECK_FOCUS;
          });
          this.m_State = STATE.DECK_SELECT_OUT;
        }
        break;
      case STATE.CONNECT_WAITING:
        // 対戦時でAIが実行する場合はログを送る
        if(!Setting.Instance.m_IsPvp && !this.m_IsAiLogSent) {
          this.m_IsAiLogSent = true;
          var send_log = new PlayLogInfo(this.m_StateInfo.Clone());
          send_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
          send_log.LogType = PlayLogInfo.TYPE.SKILL;
          send_log.Param[(int)SKILL_PARAM_0475.SELECT_DECK_NUM] = 0;
          PlayLog.Instance.AddLog(send_log);
        }
        if(ChessClock.Instance.IsStop()) {
          ChessClock.Instance.CountStart(this.Info.PlayerType);
        }
        // Polled each frame; null means no log has arrived yet, so the state stays put.
        var log = PlayLog.Instance.GetLog();
        if(log != null) {
          ChessClock.Instance.StopTime();

          if(log.LogType == PlayLogInfo.TYPE.SKILL) {
            this.PlayLogInfo = log;
            // Clamps the count into 0..SELECT_NUM, so 7 becomes 1 and -2 becomes 0. An index
            // outside the deck cuts the selection short; for example index 40 in a 30-card deck
            // leaves m_SelectNum at 0.
            this.m_SelectNum = Mathf.Clamp(this.PlayLogInfo.Param[(int)SKILL_PARAM_0475.SELECT_DECK_NUM], 0, SELECT_NUM);
            var deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
            for(int i = 0; i < this.m_SelectNum; i++) {
              var index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0475.SELECT_DECK_INDEX_1 + i];
              if(index < 0 || index >= deck.Count) {
                this.m_SelectNum = i;
                break;
              }
              this.m_SelectCard[i] = deck[index].Card;
            }
            this.m_State = STATE.DECK_FOCUS;
          }
          else {
            // A log of another type goes to the phase's common handling while this skill keeps
            // waiting for its own log.
            phase.CommonPlayLogSetting(log);
          }
        }
        break;
      case STATE.DECK_FOCUS:
        // Takes control of the current card and tweens it to z -300 with zero rotation and unit
        // scale over 0.5 s. The tween's completion callback advances to DECK_MOVE, and
        // DECK_FOCUS_WAIT idles until then.
        if(this.m_SelectNum > 0) {
          this.m_SelectCard[this.m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
          m_SelectCard[this.m_MoveIndex].Info.SetState(CardInfo.STATE.CONTROL, true);
          m_SelectCard[this.m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
          m_SelectCard[this.m_MoveIndex].SetMoveTween(new Vector3(0f, 0f, -300f), 0.5f, 0f, true, () => {
            this.m_State = STATE.DECK_MOVE;
          });
          m_SelectCard[this.m_MoveIndex].SetRotateTween(new Vector3(0f, 0f, 0f), 0.5f);
          m_SelectCard[this.m_MoveIndex].SetScaleTween(new Vector3(1f, 1f, 1f), 0.5f);
          this.m_State = STATE.DECK_FOCUS_WAIT;
        }
        else {
          this.m_State = STATE.EXEC;
        }
        break;
      case STATE.DECK_MOVE:
        this.m_SelectCard[this.m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
        // After the append, the whole hand is renumbered; for example a 4-card hand becomes 5
        // cards, with the new card at PosIndex 4 and PosNum 5 on every card. Control is released
        // and MOVE is set so the cards animate into place.
        current_player.AppendList(current_player.HandCard, m_SelectCard[this.m_MoveIndex].Info);
        for(int i = 0; i < current_player.HandCard.Count; i++) {
          current_player.HandCard[i].PosIndex = i;
          current_player.HandCard[i].PosNum = current_player.HandCard.Count;
          current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
          current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
        }
        // Cards still at the DECK position are renumbered and set moving so the deck closes the
        // gap left by the taken card.
        var rest_deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
        for(int i = 0; i < rest_deck.Count; i++) {
          rest_deck[i].PosIndex = i;
          rest_deck[i].PosNum = rest_deck.Count;
          rest_deck[i].SetState(CardInfo.STATE.MOVE, true);
          rest_deck[i].SetState(CardInfo.STATE.CONTROL, false);
        }
        Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), this.Info.PlayerType);

        // The deck shrank, so the counter is refreshed and a deck-out check runs before the next
        // card is handled.
        phase.CheckDeckOut(current_player, target_player);
        this.m_MoveIndex++;
        if(this.m_MoveIndex >= this.m_SelectNum) {
          this.m_State = STATE.EXEC;
        }
        else {
          this.m_State = STATE.DECK_FOCUS;
        }
        break;
      case STATE.EXEC:
        // Waits until no selected card is still in its MOVE state, then shuffles. With nothing
        // selected, it shuffles on the first EXEC frame.
        bool is_move = false;
        for(int i = 0; i < this.m_SelectNum; i++) {
          if(this.m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE)) {
            is_move = true;
          }
        }
        if(!is_move) {
          current_player.Deck.Shuffle();
          is_finish = true;
        }
        break;
      }
      return is_finish;
    }
    /// <summary>
    /// Returning to NONE lets IsExecute arm the skill again; Reset does the same.
    /// </summary>
    public override void Stop() {
      this.m_State = STATE.NONE;
    }
    public override void Reset() {
      Stop();
    }
    /// <summary>
    /// Skips straight to EXEC, so the next Update only waits for moving cards and shuffles, using
    /// whatever m_SelectNum is already set.
    /// </summary>
    public override void AlreadyDone() {
      this.m_State = STATE.EXEC;
    }
  }
}
