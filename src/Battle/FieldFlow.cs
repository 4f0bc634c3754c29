/*
 * Runs three frame-driven flows that move cards on the battle field: dropping several hand cards,
 * clearing REST on chosen energy cards, and dropping one character card. Each class is armed by
 * StartFlow, then its UpdateFlow is called repeatedly and advances an internal STATE by one step
 * per call until END returns true. In play mode the player chooses by touch or through the field's
 * shared selection list while the chess clock runs; otherwise the choice is supplied beforehand as
 * indices. Both drop flows strip PRESSURE at the start, remember the UIDs and restore PRESSURE
 * once movement ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
  //-------------------------------------------------------------
  // 手札からＮ枚ドロップ
  public class MultiHandToDrop : SkillFlowBase
  {
    /// <summary>
    /// Steps through which UpdateFlow advances; there is no case for NONE or DETAIL, so a call made
    /// in either state does nothing.
    /// </summary>
    enum STATE
    {
      NONE,
      FADE,
      SELECT_DROP_WAITING,
      SELECT_DROP,
      DROP_DECIDE,
      DROP_MOVE,
      DETAIL,

      END,
    };

    STATE m_State;

    /// <summary>
    /// True when the local player chooses by touch; false when indices are fed in through
    /// AddSelectIndex before UpdateFlow runs.
    /// </summary>
    bool m_IsPlay = false;

    int m_SelectMaxNum;
    int m_SelectNum;
    /// <summary>
    /// UIDs of hand cards whose PRESSURE was cleared in FADE; each UID is removed when its card
    /// gets PRESSURE back in DROP_MOVE, so no card is restored twice.
    /// </summary>
    List<int> m_PressuredUID = new List<int>();
    List<Card> m_SelectCard = new List<Card>();
    /// <summary>
    /// Hand positions of the chosen cards; it is supplied through AddSelectIndex in non-play mode,
    /// or filled by the decide step and by SetRandomCard.
    /// </summary>
    public List<int> m_SelectHandIndex = new List<int>();
    public int SelectNum
    {
      get { return m_SelectNum; }
    }

    /// <summary>
    /// Resets only the selection; m_PressuredUID and m_State are left untouched, so StartFlow is
    /// still needed before the next run.
    /// </summary>
    public void Clear()
    {
      m_SelectNum = 0;

      m_SelectCard.Clear();
      m_SelectHandIndex.Clear();
    }

    /// <summary>
    /// Counts each supplied index, although SELECT_DROP_WAITING later overwrites the count with the
    /// maximum.
    /// </summary>
    public void AddSelectIndex(int index)
    {
      m_SelectHandIndex.Add(index);
      ++m_SelectNum;
    }

    //---
    public void StartFlow(bool is_play, int select_max_num)
    {
      // Every run begins at FADE in either mode; select_max_num is both the required and the
      // allowed number of cards.
      m_IsPlay = is_play;

      m_SelectMaxNum = select_max_num;

      m_State = STATE.FADE;
    }
    /// <summary>
    /// Returns true only from END; current_player's hand is read and rearranged in place, and
    /// current_info is the card credited in the action logs.
    /// </summary>
    public bool UpdateFlow(
      CardInfo current_info,
      Player current_player)
    {
      bool is_end = false;

      switch (m_State)
      {
        // 初回処理
        case STATE.FADE:
          // Raises each hand card to the BattleTop layer for selection and strips PRESSURE,
          // recording the UID so DROP_MOVE can give it back.
          for (int i = 0; i < current_player.HandCard.Count; ++i)
          {
            if (current_player.HandCard[i].IsState(CardInfo.STATE.PRESSURE))
            {
              m_PressuredUID.Add(current_player.HandCard[i].UID);
              current_player.HandCard[i].SetState(CardInfo.STATE.PRESSURE, false);
              current_player.HandCard[i].IsUpdateParam = true;
            }
            current_player.HandCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
          }
          if (m_IsPlay == true)
          {
            Field.Instance.m_FieldUI.SetConfirmWindowActive(true, null);
            Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Hand_Drop"));
            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
          }

          Field.Instance.m_HandScrollList.End();

          m_State = m_IsPlay == true ? STATE.SELECT_DROP : STATE.SELECT_DROP_WAITING;
          break;

        case STATE.SELECT_DROP_WAITING:
          // The supplied choice is taken as exactly m_SelectMaxNum cards, so m_SelectHandIndex
          // needs that many valid hand indices; with max 2 and indices {3,0}, hand cards 3 and 0
          // are dropped.
          m_SelectNum = m_SelectMaxNum;

          for (int i = 0; i < m_SelectNum; ++i)
          {
            int index = m_SelectHandIndex[i];
            m_SelectCard.Add(current_player.HandCard[index].Card);
            if (m_SelectCard[i] == null)
            {
              // A missing card is only logged, and the loop carries on.
              Debug.LogError("NotFound Hand SelectCard");
            }
          }
          m_State = STATE.DROP_DECIDE;
          break;

        // ＥＩドロップ対象
        case STATE.SELECT_DROP:
          // The clock starts for the hand's owner on the first selection frame and is stopped when
          // the choice is decided.
          if (ChessClock.Instance.IsStop())
          {
            ChessClock.Instance.CountStart(current_player.HeroCard.PlayerType);
          }
          {
            var touch_info = TouchScreen.Instance.GetTouchInfo(0);
            var t_state = touch_info.state;

            // Only a touch that has just ended counts, so each tap is handled once.
            Card touch_card = t_state == TouchScreen.TouchState.Ended ? GetTouchCard(touch_info.pos) : null;
            if (touch_card != null)
            {
              for (int i = 0; i < current_player.HandCard.Count; ++i)
              {
                // A tap toggles the choice: a chosen card is released, an unchosen card is added
                // only while fewer than the maximum are chosen, and dimmed cards are ignored.
                if (touch_card.Info.UID == current_player.HandCard[i].UID
                && current_player.HandCard[i].IsState(CardInfo.STATE.DIM) == false)
                {

                  int index = IsExistCard(touch_card.Info);
                  if (index >= 0)
                  {
                    SelectCardCancel(index, touch_card.Info, current_player.HandCard);
                  }
                  else if (m_SelectNum < m_SelectMaxNum)
                  {
                    AddSelectCard(touch_card.Info, current_player.HandCard);
                  }
                  break;
                }
              }

              // The decide button is offered only once the full count is reached, and it falls
              // back to invalid when the count drops below that.
              if (m_SelectNum >= m_SelectMaxNum)
              {
                if (m_IsPlay == true)
                {
                  Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
                }
              }
              else
              {
                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
              }
            }
          }

          if (Field.Instance.m_IsNextClick == true
          && m_SelectNum >= m_SelectMaxNum
          && m_State == STATE.SELECT_DROP)
          {
            ChessClock.Instance.StopTime();

            // Records each chosen card's PosIndex and pads with -1, so m_SelectHandIndex ends up
            // with m_SelectMaxNum entries.
            for (int i = 0; i < m_SelectMaxNum; ++i)
            {
              if (i < m_SelectNum)
              {
                m_SelectHandIndex.Add(m_SelectCard[i].Info.PosIndex);
              }
              else
              {
                m_SelectHandIndex.Add(-1);
              }
            }

            m_State = STATE.DROP_DECIDE;
          }
          break;

        case STATE.DROP_DECIDE:
          // The acting card logs DROPING once, and each dropped card gets a DROP entry credited to
          // it; the dropped cards are marked DROP and MOVE so they animate toward the pile.
          current_info.AddActionLog(current_info, CardInfo.ACT_TYPE.DROPING);
          Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
          for (int i = 0; i < m_SelectNum; ++i)
          {
            SetSelectFrame(false, m_SelectCard[i], 0);
            m_SelectCard[i].Info.Position = CardInfo.POSITION.DROP;
            m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
            m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
            m_SelectCard[i].Info.AddActionLog(current_info, CardInfo.ACT_TYPE.DROP);
          }
          // The hand list goes to AppendList with DROP for the drop pile, then to TrimList with
          // HAND; every card left in the hand is then set moving to close the gaps.
          current_player.AppendList(current_player.DropCard, current_player.HandCard, CardInfo.POSITION.DROP, null);
          current_player.TrimList(current_player.HandCard, CardInfo.POSITION.HAND);

          for (int i = 0; i < current_player.HandCard.Count; ++i)
          {
            current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
            current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
          }

          m_State = STATE.DROP_MOVE;
          break;

        case STATE.DROP_MOVE:
          {
            // Returns false on each call until no dropped card still has MOVE; only then are
            // layers and states restored.
            bool is_move = false;
            for (int i = 0; i < m_SelectNum; ++i)
            {
              if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
              {
                is_move = true;
                break;
              }
            }

            if (is_move) break;

            for (int i = 0; i < m_SelectNum; ++i)
            {
              if (m_SelectCard[i] != null)
              {
                // Dropped cards that had PRESSURE before the flow get it back here, and the UID is
                // removed so the hand loop below does not match it again.
                foreach (int uid in m_PressuredUID)
                {
                  if (m_SelectCard[i].Info.UID == uid)
                  {
                    m_SelectCard[i].Info.SetState(CardInfo.STATE.PRESSURE, true);
                    m_SelectCard[i].Info.IsUpdateParam = true;
                    m_PressuredUID.Remove(uid);
                    break;
                  }
                }
              }
              m_SelectCard[i].SetLayer(LayerMask.NameToLayer("Default"));
            }
            // Remaining hand cards go back to the Default layer, lose any DIM left from selection
            // and get back their remembered PRESSURE.
            for (int i = 0; i < current_player.HandCard.Count; ++i)
            {
              current_player.HandCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
              current_player.HandCard[i].SetState(CardInfo.STATE.DIM, false);
              foreach (int uid in m_PressuredUID)
              {
                if (current_player.HandCard[i].UID == uid)
                {
                  current_player.HandCard[i].SetState(CardInfo.STATE.PRESSURE, true);
                  m_PressuredUID.Remove(uid);
                  break;
                }
              }
              current_player.HandCard[i].IsUpdateParam = true;
            }
            // Pushes the new drop pile count to the field display for the hand's owner.
            Field.Instance.DropParamUpdate(current_player.DropCard.Count, current_player.HeroCard.PlayerType);

            m_State = STATE.END;
          }
          break;

        case STATE.END:
          // END keeps returning true on every later call.
          is_end = true;
          break;
      }

      return is_end;
    }

    public void SetRandomCard(Player current_player)
    {
      // Replaces whatever is chosen with m_SelectMaxNum cards picked by RandomSelectIndex over the
      // hand size, then goes straight to DROP_DECIDE with the clock stopped.
      ChessClock.Instance.StopTime();

      // Cancels from the last choice down, so each RemoveAt leaves the lower indices valid; with
      // two chosen, index 1 goes first and then index 0.
      for (int i = m_SelectNum - 1; i >= 0; --i)
      {
        SelectCardCancel(i, m_SelectCard[i].Info, current_player.HandCard);
      }

      // Each returned index reads the hand directly, so select_index must hold m_SelectMaxNum
      // valid hand positions.
      int[] select_index = RandomSelectIndex(current_player.HandCard.Count, m_SelectMaxNum);

      for (int i = 0; i < m_SelectMaxNum; ++i)
      {
        Card card = current_player.HandCard[select_index[i]].Card;

        m_SelectCard.Add(card);
        m_SelectHandIndex.Add(card.Info.PosIndex);
        if (m_SelectCard[i] != null)
        {
          SetSelectFrame(true, m_SelectCard[i], 0);
        }
      }

      m_SelectNum = m_SelectMaxNum;

      m_State = STATE.DROP_DECIDE;
    }

    /// <summary>
    /// Finds the card by UID and returns its position within m_SelectCard, or -1 when it is not
    /// chosen; the result indexes the selection, not the hand.
    /// </summary>
    int IsExistCard(CardInfo info)
    {
      int result = -1;
      for (int i = 0; i < m_SelectNum; ++i)
      {
        if (m_SelectCard[i].Info.UID == info.UID)
        {
          result = i;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Removes the choice at index, clears DIM from every listed card that is not SELECT so choices
    /// reopen after the maximum was reached, and lowers the count without going below zero; info is
    /// not read.
    /// </summary>
    void SelectCardCancel(int index, CardInfo info, List<CardInfo> target_card_list)
    {
      SetSelectFrame(false, m_SelectCard[index], 0);
      m_SelectCard.RemoveAt(index);

      for (int i = 0; i < target_card_list.Count; ++i)
      {
        if (target_card_list[i].IsState(CardInfo.STATE.SELECT) == false)
        {
          target_card_list[i].SetState(CardInfo.STATE.DIM, false);
          target_card_list[i].IsUpdateParam = true;
        }
      }

      if (m_SelectNum > 0)
      {
        --m_SelectNum;
      }
    }

    /// <summary>
    /// Before the add, the list length equals m_SelectNum, so m_SelectCard[m_SelectNum] is the new
    /// card; with one card chosen, the new one lands at index 1 and the count becomes 2. Reaching
    /// the maximum dims every card that is neither SELECT nor DIM, and the tap handler then ignores
    /// those cards.
    /// </summary>
    void AddSelectCard(CardInfo info, List<CardInfo> target_card_list)
    {
      m_SelectCard.Add(info.Card);
      SetSelectFrame(true, m_SelectCard[m_SelectNum], 0);
      ++m_SelectNum;

      if (m_SelectNum >= m_SelectMaxNum)
      {
        for (int i = 0; i < target_card_list.Count; ++i)
        {
          if (target_card_list[i].IsState(CardInfo.STATE.SELECT)) continue;
          if (target_card_list[i].IsState(CardInfo.STATE.DIM)) continue;

          target_card_list[i].SetState(CardInfo.STATE.DIM, true);
          target_card_list[i].IsUpdateParam = true;
        }
      }
    }
  }

  //-------------------------------------------------------------
  // ＥＩ表返し対象
  public class EnergyToActive : SkillFlowBase
  {
    /// <summary>
    /// There is no case for SELECT_CARD_OUT, so the flow idles there until the selection list's Out
    /// callback sets SELECT_DECIDE or END; NONE and DETAIL are likewise inert.
    /// </summary>
    enum STATE
    {
      NONE,
      SELECT_CARD_IN,
      SELECT_CARD_WAITING,
      SELECT_CARD,
      SELECT_CARD_OUT,
      SELECT_DECIDE,
      SELECT_MOVE,
      DETAIL,

      END,
    };

    STATE m_State;

    bool m_IsPlay = false;

    /// <summary>
    /// These bounds are passed to the shared selection list; the single-count StartFlow sets the
    /// minimum to 0, so choosing nothing is allowed.
    /// </summary>
    int m_SelectMinNum;
    int m_SelectMaxNum;
    public int m_SelectNum;     // 外部からconstしか触らない
    public List<Card> m_SelectCard = new List<Card>();
    /// <summary>
    /// Energy positions of the chosen cards, padded with -1 up to the maximum; in non-play mode
    /// they are supplied through AddSelectIndex.
    /// </summary>
    public List<int> m_SelectIndex = new List<int>();

    public void Clear()
    {
      m_SelectNum = 0;

      m_SelectCard.Clear();
      m_SelectIndex.Clear();
    }

    /// <summary>
    /// Unlike the hand-drop flow, this does not count the index, so m_SelectNum has to be set
    /// separately.
    /// </summary>
    public void AddSelectIndex(int index)
    {
      m_SelectIndex.Add(index);
    }

    //---
    public void StartFlow(
      bool is_play,
      int select_max_num = 1)
    {
      m_IsPlay = is_play;

      m_SelectMinNum = 0;
      m_SelectMaxNum = select_max_num;

      m_State = STATE.SELECT_CARD_IN;
    }

    public void StartFlow(
      bool is_play,
      int select_min_num,
      int select_max_num)
    {
      m_IsPlay = is_play;

      m_SelectMinNum = select_min_num;
      m_SelectMaxNum = select_max_num;

      m_State = STATE.SELECT_CARD_IN;
    }

    /// <summary>
    /// Returns true from END; the phase is passed to the selection list, and
    /// current_info.PlayerType decides whose clock runs and whose energy count is shown.
    /// </summary>
    public bool UpdateFlow(
      PhaseBase phase,
      CardInfo current_info,
      Player current_player)
    {
      bool is_end = false;

      switch (m_State)
      {
        // 良ければ木置けるＥＩの選択
        case STATE.SELECT_CARD_IN:
          // In play mode every energy card loses DIM and LIST_DIM, then the field's selection list
          // is reset, set to a min/max count over rested energy, and opened on the ENERGY
          // position.
          if (m_IsPlay == true)
          {
            Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
            Field.Instance.m_FieldUI.SetConfirmWindowActive(true, null);
            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);

            for (int i = 0; i < current_player.EnergyCard.Count; ++i)
            {
              current_player.EnergyCard[i].SetState(CardInfo.STATE.DIM, false);
              current_player.EnergyCard[i].SetState(CardInfo.STATE.LIST_DIM, false);
              current_player.EnergyCard[i].IsUpdateParam = true;
            }
            Field.Instance.m_SelectCardListFlow.TypeClear();
            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ENERGY_REST);
            Field.Instance.m_SelectCardListFlow.MinNum = m_SelectMinNum;
            Field.Instance.m_SelectCardListFlow.MaxNum = m_SelectMaxNum;
            Field.Instance.m_SelectCardListFlow.In(phase, current_player, current_info.PlayerType, CardInfo.POSITION.ENERGY);

            Field.Instance.m_HandScrollList.End();
          }

          m_State = m_IsPlay == true ? STATE.SELECT_CARD : STATE.SELECT_CARD_WAITING;
          break;

        case STATE.SELECT_CARD_WAITING:
          // Only entries other than -1 are fetched; with no selection, the confirm window closes,
          // the screen fades out and the flow ends without changing any card.
          if (m_SelectNum > 0)
          {
            for (int i = 0; i < m_SelectNum; ++i)
            {
              int index = m_SelectIndex[i];
              if (index != -1)
              {
                m_SelectCard.Add(current_player.EnergyCard[index].Card);
                if (m_SelectCard[i] == null)
                {
                  Debug.LogError("NotFound EnergyToActive Energy SelectCard");
                }
              }
            }
            m_State = STATE.SELECT_DECIDE;
          }
          else
          {
            Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
            Field.Instance.m_FieldUI.FadeOut();
            m_State = STATE.END;
          }
          break;

        case STATE.SELECT_CARD:
          if (ChessClock.Instance.IsStop())
          {
            ChessClock.Instance.CountStart(current_info.PlayerType);
          }
          // Update returning true means the player has finished; Out then closes the list and runs
          // the callback, which reads the final count and cards.
          if (Field.Instance.m_SelectCardListFlow.Update() == true)
          {
            ChessClock.Instance.StopTime();

            Field.Instance.m_SelectCardListFlow.Out(() =>
              {
                // A positive count records each card and its PosIndex and pads m_SelectIndex with
                // -1 up to the maximum, so max 3 with two picks gives {a, b, -1}; zero picks store
                // all -1 and go to END.
                m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                if (m_SelectNum > 0)
                {
                  for (int i = 0; i < m_SelectMaxNum; ++i)
                  {
                    if (i < m_SelectNum)
                    {
                      m_SelectCard.Add(Field.Instance.m_SelectCardListFlow.GetSelectCard(i));
                      m_SelectIndex.Add(m_SelectCard[i].Info.PosIndex);
                    }
                    else
                    {
                      m_SelectIndex.Add(-1);
                    }
                  }
                  m_State = STATE.SELECT_DECIDE;
                }
                else
                {
                  Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
                  Field.Instance.m_FieldUI.FadeOut();
                  for (int i = 0; i < m_SelectMaxNum; ++i)
                  {
                    m_SelectIndex.Add(-1);
                  }
                  m_State = STATE.END;
                }
              }
            );
            // This assignment runs after Out returns, so the state chosen in the callback takes
            // effect only if the callback runs later.
            m_State = STATE.SELECT_CARD_OUT;
          }
          break;

        // 表示返した
        case STATE.SELECT_DECIDE:
          Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
          Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
          // Chosen energy cards lose SELECT and REST and are set moving so they animate into the
          // new state.
          for (int i = 0; i < m_SelectNum; ++i)
          {
            m_SelectCard[i].Info.SetState(CardInfo.STATE.SELECT, false);
            m_SelectCard[i].Info.SetState(CardInfo.STATE.REST, false);
            m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
          }

          m_State = STATE.SELECT_MOVE;
          break;

        case STATE.SELECT_MOVE:
          {
            // Waits until none of the chosen cards still has MOVE.
            bool is_move = false;
            for (int i = 0; i < m_SelectNum; ++i)
            {
              if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
              {
                is_move = true;
                break;
              }
            }

            if (is_move == false)
            {
              m_State = STATE.END;
            }
          }
          break;

        case STATE.END:
          // Clears DIM on every energy card and refreshes the energy count display, and this
          // repeats on every call made while in END.
          for (int i = 0; i < current_player.EnergyCard.Count; ++i)
          {
            current_player.EnergyCard[i].SetState(CardInfo.STATE.DIM, false);
            current_player.EnergyCard[i].IsUpdateParam = true;
          }
          Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard, current_info.PlayerType);

          is_end = true;
          break;
      }

      return is_end;
    }
  }

  //-------------------------------------------------------------
  // キャラクター状態戻しからのドロップ
  public class BattleToDrop : SkillFlowBase
  {
    /// <summary>
    /// DETAIL and END_WAIT have no case, so the flow sits in END_WAIT until the drop-count tween
    /// completes and sets END.
    /// </summary>
    enum STATE
    {
      NONE,
      FADE,
      DETAIL,
      SELECT,
      DROP_CONNECT,
      DROP,
      DROP_MOVE,
      DROP_EFFECT,
      DROP_EFFECT_WAIT,
      END_WAIT,
      END
    };

    STATE m_State;

    /// <summary>
    /// The character to drop, chosen by touch or looked up from m_DropIndex on the CPU path.
    /// </summary>
    Card m_DropCard;

    public bool m_IsPlay = false;
    /// <summary>
    /// Input position in the character list on the CPU path; after the drop it is overwritten with
    /// the list position of the first character marked DROP.
    /// </summary>
    public int m_DropIndex;

    /// <summary>
    /// When set, the remaining characters are renumbered but not set moving after the drop.
    /// </summary>
    bool m_IsBattleChange;
    bool m_IsAddLogDrop;

    /// <summary>
    /// Selects the break-effect path, where the card's move is delayed behind the effect and the
    /// fade-out waits until the card arrives.
    /// </summary>
    bool m_IsPlayEffect;

    List<int> m_PressuredUID = new List<int>();

    // ============================

    public Card DropCard
    {
      get { return m_DropCard; }
    }

    // ============================

    public void StartFlow(
      bool is_play,
      int drop_index,
      bool is_battle_change,
      bool is_add_log_drop = false,
      bool is_play_effect = false)
    {
      // Play mode starts at FADE for touch selection; otherwise drop_index is stored and the flow
      // starts at DROP_CONNECT, skipping the selection UI.
      m_IsPlay = is_play;
      m_IsBattleChange = is_battle_change;
      m_IsAddLogDrop = is_add_log_drop;
      m_IsPlayEffect = is_play_effect;
      m_DropCard = null;

      if (m_IsPlay == true)
      {
        m_State = STATE.FADE;
      }
      else
      {
        m_DropIndex = drop_index;
        m_State = STATE.DROP_CONNECT;
      }
    }

    //---
    public bool UpdateFlow(
      CardInfo current_info,
      Player current_player
    )
    {
      bool is_end = false;

      switch (m_State)
      {
        case STATE.FADE:
          // Fades in over 0.4 seconds only if no fade is already showing.
          if (!Field.Instance.m_FieldUI.IsFadeActive()){
            Field.Instance.m_FieldUI.FadeIn(0.4f);
          }
          if (m_IsPlay == true)
          {
            Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Drop_Battle"));
            Field.Instance.m_FieldUI.SetConfirmWindowActive(true, null);
            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
          }
          // Characters that are neither DIM nor FIELD are the candidates and are raised to
          // BattleTop; PRESSURE is stripped from every character that has it and remembered.
          for (int i = 0; i < current_player.CharacterCard.Count; ++i)
          {
            if (current_player.CharacterCard[i].IsState(CardInfo.STATE.DIM) == false &&
            current_player.CharacterCard[i].IsState(CardInfo.STATE.FIELD) == false)
            {
              current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
            }
            if (current_player.CharacterCard[i].IsState(CardInfo.STATE.PRESSURE))
            {
              m_PressuredUID.Add(current_player.CharacterCard[i].UID);
              current_player.CharacterCard[i].SetState(CardInfo.STATE.PRESSURE, false);
              current_player.CharacterCard[i].IsUpdateParam = true;
            }
          }
          m_State = STATE.SELECT;
          break;

        // ドロップ対象
        case STATE.SELECT:
          if (ChessClock.Instance.IsStop())
          {
            ChessClock.Instance.CountStart(current_info.PlayerType);
          }
          {
            var touch_info = TouchScreen.Instance.GetTouchInfo(0);
            var t_state = touch_info.state;

            Card touch_card = t_state == TouchScreen.TouchState.Ended ? GetTouchCard(touch_info.pos) : null;
            if (touch_card != null)
            {
              for (int i = 0; i < current_player.CharacterCard.Count; ++i)
              {
                // A tap on an eligible character replaces the previous choice, and a second tap on
                // the same one clears it, so at most one card is framed.
                if (touch_card.Info.UID == current_player.CharacterCard[i].UID
                && current_player.CharacterCard[i].IsState(CardInfo.STATE.DIM) == false
                && current_player.CharacterCard[i].IsState(CardInfo.STATE.FIELD) == false)
                {

                  if (m_DropCard != null)
                  {
                    SetSelectFrame(false, m_DropCard, 0);
                  }

                  m_DropCard = (m_DropCard == null || m_DropCard.Info.UID != touch_card.Info.UID) ? touch_card : null;
                  break;
                }
              }

              if (m_DropCard != null)
              {
                SetSelectFrame(true, m_DropCard, 0);
              }

              if (m_IsPlay == true)
              {
                Field.Instance.m_FieldUI.SetNextButtonType(m_DropCard != null ? FieldUI.NEXT_TYPE.DECIDE : FieldUI.NEXT_TYPE.INVALID, false);
              }
            }
          }

          if (Field.Instance.m_IsNextClick == true
          && m_DropCard != null
          && m_State == STATE.SELECT)
          {

            Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
            SetSelectFrame(false, m_DropCard, 0);
            // Without the effect the fade-out happens now; with it, DROP_EFFECT_WAIT fades out
            // once the card has stopped moving.
            if (!m_IsPlayEffect)
            {
              Field.Instance.m_FieldUI.FadeOut();
            }
            ChessClock.Instance.StopTime();

            m_State = m_IsPlayEffect ? STATE.DROP_EFFECT : STATE.DROP;
          }
          break;

        // ドロップ指定(ＣＰＵ用)
        case STATE.DROP_CONNECT:
          // No eligibility check is made here, so m_DropIndex must be a valid position in the
          // character list.
          m_DropCard = current_player.CharacterCard[m_DropIndex].Card;
          m_State = m_IsPlayEffect ? STATE.DROP_EFFECT : STATE.DROP;
          break;

        case STATE.DROP:
          m_DropCard.Info.SetState(CardInfo.STATE.CONTROL, false);
          // An attack reference to the dropped card is cleared.
          if (current_player.AttackCard != null && current_player.AttackCard.UID == m_DropCard.Info.UID)
          {
            current_player.AttackCard = null;
          }

          m_DropCard.Info.Position = CardInfo.POSITION.DROP;
          // The card takes the slot after the current drop pile: with 5 cards already dropped, it
          // gets PosIndex 5 and PosNum 6.
          m_DropCard.Info.PosIndex = current_player.DropCard.Count;
          m_DropCard.Info.PosNum = current_player.DropCard.Count + 1;
          m_DropCard.Info.SetState(CardInfo.STATE.SELECT, false);
          m_DropCard.Info.SetState(CardInfo.STATE.REST, false);
          m_DropCard.Info.SetState(CardInfo.STATE.MOVE, true);

          if (m_IsAddLogDrop)
          {
            current_info.AddActionLog(current_info, CardInfo.ACT_TYPE.DROPING);
            m_DropCard.Info.AddActionLog(current_info, CardInfo.ACT_TYPE.DROP);
          }

          {
            // Remaining characters are renumbered from 0 in list order; PosNum is the count minus
            // one because the dropped card is still in the list, so 4 characters leave 3 numbered
            // 0 to 2 with PosNum 3.
            int pos_index = 0;
            for (int i = 0; i < current_player.CharacterCard.Count; ++i)
            {
              if (current_player.CharacterCard[i].Position == CardInfo.POSITION.CHARACTER)
              {
                current_player.CharacterCard[i].PosIndex = pos_index++;
                current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count - 1;
                if (m_IsBattleChange == false)
                {
                  current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
                }
              }
            }
          }

          m_State = STATE.DROP_MOVE;
          break;

        case STATE.DROP_EFFECT:
          m_DropCard.Info.SetState(CardInfo.STATE.CONTROL, false);
          if (current_player.AttackCard != null && current_player.AttackCard.UID == m_DropCard.Info.UID)
          {
            current_player.AttackCard = null;
          }

          // The break effect plays at the card on BattleTop; its duration plus 0.3 seconds delays
          // both the sound and the card's move, and the delay falls back to 0.3 seconds when no
          // effect is returned.
          ParticleSystem effect = EffectManager.Instance.Play(
                EffectManager.EFFECT.SKILL_BREAK,
                m_DropCard.gameObject.transform.position,
                m_DropCard.GetCardEffectRot(),
                1.0f,
                LayerMask.NameToLayer("BattleTop")
          );
          float effectTime = ( effect != null ) ? effect.duration : 0f;
          DSM.PlayDelayed("SE", "22_skill_attack", 0.3f + effectTime);

          m_DropCard.Info.Position = CardInfo.POSITION.DROP;
          m_DropCard.Info.PosIndex = current_player.DropCard.Count;
          m_DropCard.Info.PosNum = current_player.DropCard.Count + 1;
          m_DropCard.Info.SetState(CardInfo.STATE.SELECT, false);
          m_DropCard.Info.SetState(CardInfo.STATE.REST, false);
          m_DropCard.Info.SetState(CardInfo.STATE.MOVE, true);
          m_DropCard.SetDelay(0.3f + effectTime);

          if (m_IsAddLogDrop)
          {
            current_info.AddActionLog(current_info, CardInfo.ACT_TYPE.DROPING);
            m_DropCard.Info.AddActionLog(current_info, CardInfo.ACT_TYPE.DROP);
          }

          m_State = STATE.DROP_EFFECT_WAIT;
          break;

        case STATE.DROP_EFFECT_WAIT:
          // Returns false on each call until the card finishes its delayed move; then the fade-out
          // and the same renumbering as in DROP follow.
          if (m_DropCard.Info.IsState(CardInfo.STATE.MOVE))
          {
            break;
          }
          Field.Instance.m_FieldUI.FadeOut();
          {
            int pos_index = 0;
            for (int i = 0; i < current_player.CharacterCard.Count; ++i)
            {
              if (current_player.CharacterCard[i].Position == CardInfo.POSITION.CHARACTER)
              {
                current_player.CharacterCard[i].PosIndex = pos_index++;
                current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count - 1;
                if (m_IsBattleChange == false)
                {
                  current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
                }
              }
            }
          }

          m_State = STATE.DROP_MOVE;
          break;

        // 移動待ち
        case STATE.DROP_MOVE:
          {
            // Waits until no character still has MOVE, then restores layers, clears DIM and gives
            // back the remembered PRESSURE.
            bool is_move = false;
            for (int i = 0; i < current_player.CharacterCard.Count; ++i)
            {
              if (current_player.CharacterCard[i].IsState(CardInfo.STATE.MOVE))
              {
                is_move = true;
                break;
              }
            }

            if (is_move == false)
            {
              for (int i = 0; i < current_player.CharacterCard.Count; ++i)
              {
                // ドロップにしたカードにはMOVEはつかないので、検索条件が必要
                current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
                foreach (int uid in m_PressuredUID)
                {
                  if (current_player.CharacterCard[i].UID == uid)
                  {
                    current_player.CharacterCard[i].SetState(CardInfo.STATE.PRESSURE, true);
                    m_PressuredUID.Remove(uid);
                    break;
                  }
                }
                current_player.CharacterCard[i].IsUpdateParam = true;
              }
              // Records where the dropped card sits in the character list before TrimList removes
              // it.
              for (int i = 0; i < current_player.CharacterCard.Count; ++i)
              {
                if (current_player.CharacterCard[i].Position == CardInfo.POSITION.DROP)
                {
                  m_DropIndex = i;
                  break;
                }
              }
              // AppendList's return value is where the drop-count animation starts; the card's
              // upgrade base, if any, goes to ToMoveCardBreak, and its upgrade flags are cleared.
              int add_from = current_player.AppendList(current_player.DropCard, current_player.CharacterCard, CardInfo.POSITION.DROP, null);
              current_player.TrimList(current_player.CharacterCard, CardInfo.POSITION.CHARACTER);
              if (m_DropCard.Info.UpgradeBaseCard != null)
              {
                current_player.ToMoveCardBreak(m_DropCard.Info.UpgradeBaseCard);
              }
              m_DropCard.Info.SetState(CardInfo.STATE.UPGRADE, false);
              m_DropCard.Info.SetState(CardInfo.STATE.UPGRADE_ROOT, false);
              m_DropCard.Info.ResetUpgrade();

              // Tweens the drop count from add_from to the new pile size over 0.1 seconds, passing
              // each value and the player type to DropParamUpdate; completion sets END, and until
              // then the flow waits in END_WAIT.
              LeanTween.value(current_info.Card.gameObject, add_from, current_player.DropCard.Count, 0.1f)
                .setOnUpdate(Field.Instance.DropParamUpdate)
                .setOnUpdateParam(current_info.PlayerType)
                .setOnComplete(() =>
                {
                  m_State = STATE.END;
                });

              m_State = STATE.END_WAIT;
            }
          }
          break;

        case STATE.END:
          is_end = true;
          break;
      }

      return is_end;
    }
  }
}
