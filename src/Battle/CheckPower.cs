/*
 * Checks whether a card's power has fallen to zero or below. If it has, the flow pauses and then
 * passes the card to a TargetCharaToDrop sub-flow. StartFlow stores the card and the players, and
 * UpdateFlow is called every frame until it returns true at END. A null card or positive power
 * goes straight to END.
 */
using UnityEngine;

namespace Battle
{
  public class CheckPower : SkillFlowBase
  {
    //--------------------------------------------------
    // スキルフロー用の定義
    //--------------------------------------------------
    private enum STATE
    {
      CHECK_POWER = 0,
      WAIT,
      DROP_POWERDOWN_CARD,
      DROP_POWERDOWN_CARD_WAIT,
      END,
    }

    [SerializeField]
    private STATE m_State;
    private Card m_CheckCard;
    private Player m_CurrentPlayer;
    private Player m_TargePlayer;
    private float m_WaitTime;

    private const int TARGET_NUM = 1;
    private const float WAIT_TIME = 1.25f;

    private TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();

    //-----------------------------------------------------------------------
    // FUNC
    //-----------------------------------------------------------------------
    public void StartFlow(Card card, Player current_player, Player target_player)
    {
      m_State = STATE.CHECK_POWER;
      m_CheckCard = card;
      m_CurrentPlayer = current_player;
      m_TargePlayer = target_player;
      m_WaitTime = 0f;
    }

    //-----------------------------------------------
    public bool UpdateFlow()
    {
      bool ret_state = false;

      switch (m_State)
      {
      case STATE.CHECK_POWER:
        if(m_CheckCard == null)
        {
          m_State = STATE.END;
        }
        else if (m_CheckCard.Info.Power <= 0)
        {
          m_State = STATE.WAIT;
        }
        else
        {
          m_State = STATE.END;
        }
        
        break;

      case STATE.WAIT:
        // The timer accumulates frame time, so the pause lasts just over WAIT_TIME seconds.
        m_WaitTime += Time.deltaTime;

        //攻撃での処理を見やすくするために間を持たせる
        if (m_WaitTime > WAIT_TIME)
        {
          m_State = STATE.DROP_POWERDOWN_CARD;
        }

        break;

      case STATE.DROP_POWERDOWN_CARD:
        // The card's own position is the single target, and the stored players are passed on to
        // the drop flow.
        m_TargetCharaToDrop.m_SelectCharaIndex[0] = m_CheckCard.Info.PosIndex;
        m_TargetCharaToDrop.StartFlow(false, TARGET_NUM, false);
        m_State = STATE.DROP_POWERDOWN_CARD_WAIT;

        break;

      case STATE.DROP_POWERDOWN_CARD_WAIT:
        
        if(m_TargetCharaToDrop.UpdateFlow(m_CheckCard.Info, m_CurrentPlayer, m_TargePlayer))
        {
          // Once the drop flow reports completion, the field UI is faded out before ending.
          Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
          m_State = STATE.END;
        }

        break;

      case STATE.END:
        ret_state = true;

        break;
      }

      return ret_state;
    }
  }
}
