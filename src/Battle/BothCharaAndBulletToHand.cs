/*
 * Runs a frame-driven skill flow that lets cards be picked from both players' fields and passes
 * them to an AddCardToHand sub-flow. The picks are either up to m_SelectMaxNum character cards
 * chosen by touch, or bullet cards chosen from a list picker. StartFlow resets the selection, then
 * UpdateFlow must be called every frame, and it returns true once END has run. When m_IsPlay is
 * false the touch steps are skipped, and the picks are read from m_SelectCharaIndex, m_TargetArea
 * and m_SelectedPlayer, which must already be set. After the move, attack and target references to
 * the moved cards are cleared, and the DIM and PRESSURE states this flow changed are restored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Battle
{
  public class BothCharaAndBulletToHand : SkillFlowBase
  {
    /// <summary>
    /// Seconds the confirm dialog stays up after its open tween finishes, before UpdateFlow closes
    /// it.
    /// </summary>
    private const float DIALOG_DISP_TIME = 1.0f;

    //--------------------------------------------------
    // スキルフロー用の定義
    //--------------------------------------------------
    private enum STATE
    {
      NONE = 0,
      SELECT_HAND_IN,
      SELECT_HAND_WAITING,
      SELECT_HAND,       //手札
      SELECT_BULLET,     //通常エナジー
      HAND_DECIDE,
      HAND_MOVE,
      /// <summary>
      /// No case handles this state. UpdateFlow idles here until the list picker's out callback,
      /// OutCompleteFunc, sets the next state.
      /// </summary>
      OUT_WAIT,
      DETAIL,
      END,
    }

    /// <summary>
    /// Decides whether selection indices refer to the selected player's CharacterCard or BulletCard
    /// list, and which position is passed to AddCardToHand.
    /// </summary>
    public enum TARGET_AREA
    {
      CHARACTER = 0,
      BULLET
    }

    [SerializeField]
    private STATE m_State;
    private StateInfo m_StateInfo;
    private List<CardInfo> m_CardList = new List<CardInfo>();
    /// <summary>
    /// True takes the touch-driven path. False skips to SELECT_HAND_WAITING and uses picks supplied
    /// through the public fields.
    /// </summary>
    private bool m_IsPlay;
    /// <summary>
    /// Upper bound on picks. m_SelectCard and m_SelectCharaIndex have four slots and loops run up
    /// to this value, so it must not exceed 4.
    /// </summary>
    private int m_SelectMaxNum;
    private bool m_IsBattleChange;         //再戦闘フラグ
    private bool m_IsDialogOpen;
    private float m_WaitForSec;
    /// <summary>
    /// Number of filled slots in m_SelectCard. Filled slots are always kept packed at the front of
    /// the array.
    /// </summary>
    private int m_SelectNum;
    /// <summary>
    /// Dialog position saved before the dialog is centred, and put back when its close tween
    /// completes.
    /// </summary>
    private Vector3 before_pos;

    public bool m_EnableSkip;                     //スキップ可能か

    public Player m_SelectedPlayer;               //選択されたプレイヤー
    private Player m_OtherPlayer;                 //もう一人のプレイヤー

    public TARGET_AREA m_TargetArea;              //選択するエリア(CHARACTER and BULLET)
    /// <summary>
    /// Count of non-dimmed bullet cards per player type, filled by SetCardList. A bullet touch
    /// opens the list only if its owner's count is above zero.
    /// </summary>
    private int[] m_SelectAbleBulletNum = new int [2];

    /// <summary>
    /// UIDs that were already DIM when the flow started, so that cancelling a pick does not undim
    /// them.
    /// </summary>
    public List<int> m_DIMTrueCardUID = new List<int>();

    // 入力処理管理
    public int[] m_SelectCharaIndex = new int[4];
    public Card[] m_SelectCard = new Card[4];
    /// <summary>
    /// UIDs whose PRESSURE state was lifted for the selection. Each is set back, either on a moved
    /// card or in END, and then removed.
    /// </summary>
    private List<int> m_PressuredUID = new List<int>();

    private AddCardToHand m_AddCardToHand = new AddCardToHand();  //手札へ加えるスキル

    //-----------------------------------------------------------------------
    // FUNC
    //-----------------------------------------------------------------------
    public void StartFlow(bool is_play, StateInfo state_info, int select_max_num, bool enable_skip, bool is_battle_change)
    {
      m_IsPlay = is_play;
      m_StateInfo = state_info;
      m_EnableSkip = enable_skip;
      m_IsBattleChange = is_battle_change;
      m_SelectMaxNum = select_max_num;
      m_SelectNum = 0;

      // Clear the slots so cards left from a previous run are not treated as picks.
      for (int i = 0; i < 4; i++)
      {
        m_SelectCard[i] = null;
      }

      m_CardList.Clear();

      m_State = STATE.SELECT_HAND_IN;
    }

    //-----------------------------------------------
    public bool UpdateFlow(PhaseBase phase, CardInfo current_info, Player current_player, Player target_player)
    {
      bool ret_state = false;

      // Once the open tween has completed, the dialog is closed after DIALOG_DISP_TIME seconds,
      // whatever state the flow is in.
      if (m_IsDialogOpen)
      {
        m_WaitForSec += Time.deltaTime;

        if (m_WaitForSec >= DIALOG_DISP_TIME)
        {
          DialogClose();
        }
      }

      switch (m_State)
      {
      case STATE.SELECT_HAND_IN:

        if (m_IsPlay)
        {
          Field.Instance.m_ConfirmDialog.SetActive(true);
          Field.Instance.m_ConfirmDialog.transform.localScale = new Vector3(1f, 0f, 1f);
          LeanTween.scale(Field.Instance.m_ConfirmDialog.gameObject, new Vector3(1f, 1f, 1f), Defines.UI_OPEN_TIME).setEase(LeanTweenType.easeOutExpo).setOnComplete(
            () =>
            {
              m_IsDialogOpen = true;
              m_WaitForSec = 0f;
            });

          // Remember the position before centring, so DialogClose can restore it.
          before_pos = Field.Instance.m_ConfirmDialog.transform.localPosition;
          Field.Instance.m_ConfirmDialog.transform.localPosition = new Vector3(0f, 36f, 0f);

          string txt = StringTable.Instance.GetText("Battle_Confirm_Select_ToHand");
          Field.Instance.m_ConfirmText.SetText(txt);
          Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );
          // Without skip, the decide button stays disabled until the maximum number of picks is
          // reached.
          if (!m_EnableSkip)
          {
            Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );
          }
        }

        // Both players' character and bullet cards go into m_CardList, so cards from either side
        // can be picked.
        SetCardList(current_player);
        SetCardList(target_player);

        m_DIMTrueCardUID.Clear();

        //　カード本来のDIM情報を蓄える
        for (int i = 0; i < m_CardList.Count; i++)
        {
          if (m_CardList[i].IsState(CardInfo.STATE.DIM))
          {
            m_DIMTrueCardUID.Add(m_CardList[i].UID);
          }

          // PRESSURE is lifted for the whole selection and remembered by UID so it can be restored
          // later.
          if (m_CardList[i].IsState(CardInfo.STATE.PRESSURE))
          {
            m_PressuredUID.Add(m_CardList[i].UID);
            m_CardList[i].SetState(CardInfo.STATE.PRESSURE, false);
            m_CardList[i].IsUpdateParam = true;
          }
        }

        m_State = (m_IsPlay) ? STATE.SELECT_HAND : STATE.SELECT_HAND_WAITING;

        break;

      case STATE.SELECT_HAND_WAITING:
        // This counts non-negative indices but then reads only the first m_SelectNum entries, so
        // the supplied indices must be packed at the front. For example, {2, 0, -1, -1} gives two
        // picks at positions 2 and 0.
        for(int i = 0; i < m_SelectMaxNum; i++)
        {
          if(m_SelectCharaIndex[i] >= 0)
          {
            m_SelectNum++;
          }
        }

        if (m_SelectNum > 0)
        {
          for (int i = 0; i < m_SelectNum; i++)
          {
            int index = m_SelectCharaIndex[i];

            if (m_TargetArea == TARGET_AREA.CHARACTER)
            {
              m_SelectCard[i] = m_SelectedPlayer.CharacterCard[index].Card;
            }
            else if (m_TargetArea == TARGET_AREA.BULLET)
            {
              m_SelectCard[i] = m_SelectedPlayer.BulletCard[index].Card;
            }

            if (m_SelectCard == null)
            {
              Debug.LogError("NotFound TargetCharaToEnergy Character SelectCard");
            }
          }

          m_State = STATE.HAND_DECIDE;
          
        }
        else
        {
          Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
          m_State = STATE.END;
        }

        break;

      case STATE.SELECT_HAND:
        //タイムカウントスタート
        if (ChessClock.Instance.IsStop())
        {
          ChessClock.Instance.CountStart(current_info.PlayerType);
        }

        TouchScreen.TouchInfo m_touchInfo = TouchScreen.Instance.GetTouchInfo(0);
        TouchScreen.TouchState m_TouchState = m_touchInfo.state;

        switch (m_TouchState)
        {
        case TouchScreen.TouchState.Ended:
          Card detail_card = GetTouchCard(m_touchInfo.pos);

          if (detail_card != null)
          {
            if (detail_card.Info.Position == CardInfo.POSITION.CHARACTER)
            {
              // Only cards found in m_CardList that are not DIM respond. Touching a selected card
              // again cancels it, and a new card is added only while below the maximum.
              for (int i = 0; i < m_CardList.Count; i++)
              {
                if (detail_card.Info.UID == m_CardList[i].UID)
                {
                  if (!m_CardList[i].IsState(CardInfo.STATE.DIM))
                  {
                    int select_index = IsExistCard(detail_card.Info);

                    if (select_index >= 0)
                    {
                      SelectCardCancel(select_index, detail_card.Info, m_CardList);
                    }
                    else
                    {
                      if (m_SelectNum < m_SelectMaxNum)
                      {
                        AddSelectCard(detail_card.Info, m_CardList);
                      }
                    }

                    break;
                  }
                }
              }
            }
            else if (detail_card.Info.Position == CardInfo.POSITION.BULLET)
            {
              // A bullet touch opens the list picker for that card's owner. It needs room for more
              // picks and at least one non-dimmed bullet on that side.
              if(m_SelectNum < m_SelectMaxNum)
              {
                if (m_SelectAbleBulletNum[(int)detail_card.Info.PlayerType] > 0)
                {
                  m_SelectedPlayer = (detail_card.Info.PlayerID == current_player.Info.ID) ? current_player : target_player;

                  Field.Instance.m_SelectCardListFlow.TypeClear();
                  Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                  Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.OLREADY_DIM_IGNORE);
                  Field.Instance.m_SelectCardListFlow.NeedNum = m_SelectMaxNum;
                  Field.Instance.m_SelectCardListFlow.In(phase, m_SelectedPlayer, detail_card.Info.PlayerType, CardInfo.POSITION.BULLET);

                  // Dims the current player's hand behind the list. OutCompleteFunc undims it.
                  for (int i = 0; i < current_player.HandCard.Count; i++)
                  {
                    current_player.HandCard[i].SetState(CardInfo.STATE.LIST_DIM, true);
                    current_player.HandCard[i].IsUpdateParam = true;
                  }

                  DialogClose();
                  Field.Instance.m_FieldUI.FadeOut( null, 0.0f );

                  // Cards drop to the Default layer while the list is shown. The forced-out path
                  // puts them back on BattleTop.
                  for (int i = 0; i < m_CardList.Count; i++)
                  {
                    m_CardList[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                  }

                  m_State = STATE.SELECT_BULLET;
                }
              }
            }

            if (!m_EnableSkip)
            {
              if (m_SelectNum >= m_SelectMaxNum)
              {
                Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );
              }
              else
              {
                Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );
              }
            }
          }

          break;

        default:
          break;
        }

        //確定ボタンが押された場合
        if (Field.Instance.m_IsNextClick && m_State==STATE.SELECT_HAND)
        {
          DialogClose();
          ChessClock.Instance.StopTime();
          // On confirm, picks are written to m_SelectCharaIndex as position indices, with -1 for
          // empty slots. The owner of the first pick becomes m_SelectedPlayer.
          if (m_SelectNum > 0)
          {
            for (int i = 0; i < m_SelectMaxNum; i++)
            {
              if (m_SelectCard[i] != null)
              {
                m_SelectCharaIndex[i] = m_SelectCard[i].Info.PosIndex;
              }
              else
              {
                m_SelectCharaIndex[i] = -1;
              }
            }

            m_SelectedPlayer = (m_SelectCard[0].Info.PlayerID == current_player.Info.ID) ? current_player : target_player;
            m_TargetArea = TARGET_AREA.CHARACTER;

            m_State = STATE.HAND_DECIDE;
          }
          else
          {
            // Nothing was picked, so all indices become -1 and the flow ends without moving any
            // card.
            Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

            for(int i = 0; i < m_SelectMaxNum; i++)
            {
              m_SelectCharaIndex[i] = -1;
            }

            m_State = STATE.END;
          }
        }

        break;

      case STATE.SELECT_BULLET:

        // Update returning true means the list has finished, and the out callback then decides the
        // next state.
        if (Field.Instance.m_SelectCardListFlow.Update())
        {
          Field.Instance.m_SelectCardListFlow.Out(() => {
            OutCompleteFunc(current_player, target_player);

          });

          m_State = STATE.OUT_WAIT;
        }
        else
        {
          // If the list is left without a confirm click while it is not scrolling, it is forced
          // closed, and the field UI and card layers are restored.
          if (!Field.Instance.m_IsNextClick && !Field.Instance.m_SelectCardListFlow.RetScrollUpdate)
          {
            Field.Instance.m_FieldUI.FadeIn();

            for (int i = 0; i < m_CardList.Count; i++)
            {
              m_CardList[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
            }

            Field.Instance.m_SelectCardListFlow.OutbyForce(()=>{
              OutCompleteFunc(current_player, target_player);
            });
            m_State = STATE.OUT_WAIT;
          }
        }
        break;

      case STATE.HAND_DECIDE:
        Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );

        // Sorts all four slots by position index, with nulls last. For example, positions 3, 1 and
        // an empty slot become 1, 3, empty.
        Array.Sort(m_SelectCard, delegate (Card a, Card b)
        {
          if (a == null)
          {
            return 1;
          }
          if (b == null)
          {
            return -1;
          }
          return a.Info.PosIndex.CompareTo(b.Info.PosIndex);
        });

        for (int i = 0; i < m_SelectNum; i++)
        {
          SetSelectFrame(false, m_SelectCard[i], 0);
        }

        // The player who does not own the picks is passed to AddCardToHand as the other player.
        m_OtherPlayer = (m_SelectedPlayer.Info.ID != current_player.Info.ID) ? current_player : target_player;

        //大きいCardのみ表示アニメーションを行う
        m_AddCardToHand.Clear();
        m_AddCardToHand.StartFlow(current_info, false, m_SelectNum, m_SelectCard, (m_TargetArea == TARGET_AREA.CHARACTER) ? CardInfo.POSITION.CHARACTER : CardInfo.POSITION.BULLET);

        m_State = STATE.HAND_MOVE;
        break;

      case STATE.HAND_MOVE:
        //状態遷移
        if (m_AddCardToHand.UpdateFlow(phase, m_StateInfo, current_info, m_SelectedPlayer, m_OtherPlayer))
        {
          for (int i = 0; i < m_SelectNum; i++)
          {
            m_SelectCard[i].SetLayer(LayerMask.NameToLayer("Default"));

           if (current_player.AttackCard != null && current_player.AttackCard.UID == m_SelectCard[i].Info.UID)
           {
             current_player.AttackCard = null;
           }
           if (current_player.TargetCard != null && current_player.TargetCard.UID == m_SelectCard[i].Info.UID)
           {
             current_player.TargetCard = null;
           }
           if (target_player.AttackCard != null && target_player.AttackCard.UID == m_SelectCard[i].Info.UID)
           {
             target_player.AttackCard = null;
           }
           if (target_player.TargetCard != null && target_player.TargetCard.UID == m_SelectCard[i].Info.UID)
           {
             target_player.TargetCard = null;
           }
           // Restores PRESSURE on moved cards that had it. The break right after Remove stops the
           // foreach before the modified list is enumerated again.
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

          m_State = STATE.END;
        }
        break;

      // END runs on every call that reaches it and returns true each time.
      case STATE.END:
        for (int i = 0; i < m_SelectNum; i++)
        {
          m_SelectCard[i].Info.SkillReset();
        }

        for (int i = 0; i < m_CardList.Count; i++)
        {
          // MOVE is set on every listed card unless m_IsBattleChange is set.
          if (!m_IsBattleChange)
          {
            m_CardList[i].SetState(CardInfo.STATE.MOVE, true);
          }

          // DIM is cleared on every listed card, and any PRESSURE not already restored on a moved
          // card is put back here.
          m_CardList[i].SetState(CardInfo.STATE.DIM, false);

          //PRESSUREカードを元通りにする
          foreach (int uid in m_PressuredUID)
          {
            if (m_CardList[i].UID == uid)
            {
              m_CardList[i].SetState(CardInfo.STATE.PRESSURE, true);
              m_PressuredUID.Remove(uid);
              break;
            }
          }

          m_CardList[i].IsUpdateParam = true;

        }

        ret_state = true;

        break;
      }

      return ret_state;
    }

    //-----------------------------------------------
    private void OutCompleteFunc(Player current_player, Player target_player)
    {
      int list_select_num = Field.Instance.m_SelectCardListFlow.GetSelectNum();
      for (int i = 0; i < current_player.HandCard.Count; i++)
      {
        current_player.HandCard[i].SetState(CardInfo.STATE.LIST_DIM, false);
        current_player.HandCard[i].IsUpdateParam = true;
      }

      if (list_select_num > 0)
      {
        DialogClose();

        for (int i = 0; i < m_SelectNum; i++)
        {
          SetSelectFrame(false, m_SelectCard[i], 0);
          m_SelectCard[i] = null;
        }
        m_SelectNum = list_select_num;

        for (int i = 0; i < m_SelectNum; i++)
        {
          // List indices refer to positions in the BulletCard list of m_SelectedPlayer, which was
          // set when the bullet was touched.
          int index = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
          m_SelectCard[i] = m_SelectedPlayer.BulletCard[index].Card;
        }

        ChessClock.Instance.StopTime();
        for (int i = 0; i < m_SelectMaxNum; i++)
        {
          if (m_SelectCard[i] != null)
          {
            m_SelectCharaIndex[i] = m_SelectCard[i].Info.PosIndex;
          }
          else
          {
            m_SelectCharaIndex[i] = -1;
          }
        }

        m_SelectedPlayer = (m_SelectCard[0].Info.PlayerID == current_player.Info.ID) ? current_player : target_player;
        m_TargetArea = TARGET_AREA.BULLET;

        m_State = STATE.HAND_DECIDE;
      }
      else
      {
        Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );
        m_State = STATE.SELECT_HAND;
      }
    }

    //-----------------------------------------------
    private int IsExistCard(CardInfo info)
    {
      int index = -1;

      for (int i = 0; i < m_SelectNum; i++)
      {
        if (m_SelectCard[i].Info.UID == info.UID)
        {
          index = i;
          break;
        }
      }

      return index;
    }

    //-----------------------------------------------
    private void SelectCardCancel(int index, CardInfo info, List<CardInfo> target_card_list)
    {
      SetSelectFrame(false, m_SelectCard[index], 0);
      m_SelectCard[index] = null;

      for (int i = index + 1; i < m_SelectCard.Length; i++)
      {
        m_SelectCard[i - 1] = m_SelectCard[i];
      }

      m_SelectCard[m_SelectCard.Length - 1] = null;

      for (int i = 0; i < target_card_list.Count; i++)
      {
        if (!target_card_list[i].IsState(CardInfo.STATE.SELECT))
        {
          bool is_dim = false;

          for (int j = 0; j < m_DIMTrueCardUID.Count; j++)
          {
            if (target_card_list[i].UID == m_DIMTrueCardUID[j])
            {
              is_dim = true;
              break;
            }
          }

          if (!is_dim)
          {
            target_card_list[i].SetState(CardInfo.STATE.DIM, false);
            target_card_list[i].IsUpdateParam = true;
          }
        }
      }

      if (m_SelectNum > 0)
      {
        m_SelectNum--;
      }
    }

    //-----------------------------------------------
    private void AddSelectCard(CardInfo info, List<CardInfo> target_card_list)
    {
      m_SelectCard[m_SelectNum] = info.Card;
      SetSelectFrame(true, m_SelectCard[m_SelectNum], 0);
      m_SelectNum++;

      if (m_SelectNum >= m_SelectMaxNum)
      {
        for (int i = 0; i < target_card_list.Count; i++)
        {
          if (!target_card_list[i].IsState(CardInfo.STATE.SELECT))
          {
            if (!target_card_list[i].IsState(CardInfo.STATE.DIM))
            {
              target_card_list[i].SetState(CardInfo.STATE.DIM, true);
              target_card_list[i].IsUpdateParam = true;
            }
          }
        }
      }
    }

    //-----------------------------------------------
    private void DialogClose()
    {
      if (Field.Instance.m_ConfirmDialog.activeSelf)
      {
        m_IsDialogOpen = false;
        LeanTween.cancel(Field.Instance.m_ConfirmDialog.gameObject);
        LeanTween.scale(Field.Instance.m_ConfirmDialog.gameObject, new Vector3(1f, 0f, 1f), 0.3f).setEase(LeanTweenType.easeOutExpo).setOnComplete(
          () =>
          {
            Field.Instance.m_ConfirmText.SetText( string.Empty );
            Field.Instance.m_ConfirmDialog.transform.localPosition = before_pos;
            Field.Instance.m_ConfirmDialog.SetActive(false);
          });
      }
    }

    /// <summary>
    /// Appends the player's character and bullet cards to m_CardList and recounts that player's
    /// selectable bullets. It does not clear the list; StartFlow does that.
    /// </summary>
    private void SetCardList(Player player)
    {
      for (int i = 0; i < player.CharacterCard.Count; i++)
      {
        m_CardList.Add(player.CharacterCard[i]);
      }

      m_SelectAbleBulletNum[(int)player.HeroCard.PlayerType] = 0;
      for (int i = 0; i < player.BulletCard.Count; i++)
      {
        m_CardList.Add(player.BulletCard[i]);

        if (!player.BulletCard[i].IsState(CardInfo.STATE.DIM))
        {
          m_SelectAbleBulletNum[(int)player.HeroCard.PlayerType]++;
        }
      }
    }
  }
}
