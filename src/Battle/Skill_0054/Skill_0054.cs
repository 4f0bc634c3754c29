/*
 * Three skills for one card. Attack only passes constants to DefaultAttack through SetParam.
 * Activated_Main and Activated_Battle are state machines that the caller drives. IsExecute decides
 * readiness, and Start sets up the play log and begins a HandToDrop selection of a hand card whose
 * character matches TARGET_CHARA_ID. Update is then called repeatedly and advances the flow.
 * Activated_Main goes on to have one opponent character card chosen and dropped, while
 * Activated_Battle raises battle power by POWER_UP_PARAM and lowers it again in PowerReset. Each
 * choice is written to PlayLogInfo.Param on the logging side and read back from it on the
 * replaying side, so both clients apply the same selection.
 */
using UnityEngine;

namespace Battle.Skill_0054
{
  /// <summary>
  /// 攻撃スキル制御
  /// </summary>
  public class Attack : DefaultAttack
  {
    // ドロー数
    private const int    DRAW_PARAM        = 1;
    // パワー
    private const int    POWER_UP_PARAM    = 0;

    // コンストラクタ
    public Attack() : base()
    {
    }

    // 生成
    public static SkillBase Create()
    {
      Attack skill = new Attack();
      // Passes a power value of 0 and a draw count of 1, in DefaultAttack's SetParam argument
      // order.
      skill.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );
      
      return skill;
    }
  }

  /// <summary>
  /// 起動メイン
  /// </summary>
  public class Activated_Main : SkillBase
  {
    // スキル独自パラメーター
    public enum SKILL_PARAM_0054
    {
      /// <summary>
      /// Param slots for this skill start at 3, so the hand choice sits in slot 3 and
      /// SELECT_CHARACTER_INDEX takes slot 4 by implicit increment; both clients must use the same
      /// slots.
      /// </summary>
      SELECT_HAND_INDEX   = 3,        // 選択した手札(ドロップゾーン)
      SELECT_CHARACTER_INDEX,         // 選択したキャラ(ドロップゾーン)
    };

    // 条件チェック用キャラID
    private const string TARGET_CHARA_ID = "トランクス";
    // ドロップエネルギー枚数
    private const int    DROP_NUM = 1;

    // スキルフロー用ステート
    private enum STATE
    {
      /// <summary>
      /// Normal order is FADE, HAND_DROP, then CHARA_DROP only if the opponent has character cards,
      /// then FADEOUT and END; NONE means idle and is the value IsRunning tests.
      /// </summary>
      NONE = 0,
      FADE,
      HAND_DROP,
      CHARA_DROP,
      FADEOUT,
      END,
    }
    STATE                   m_State;
    StateInfo               m_StateInfo;
    /// <summary>
    /// Turn in which IsExecute armed the skill; while the flow is active, calls in that same turn
    /// are refused.
    /// </summary>
    int                     m_ExecTurn;


    // 演出 エネルギードロップフロー
    HandToDrop              m_HandToDrop = new HandToDrop();
    /// <summary>
    /// Both flow helpers are created once and reused on every run; on the replaying side their
    /// selection fields are filled from the log before StartFlow is called.
    /// </summary>
    TargetCharaToDrop       m_TargetCharaToDrop = new TargetCharaToDrop();


    // コンストラクタ
    public Activated_Main() : base()
    {
    }

    // 生成
    public static SkillBase Create()
    {
      Activated_Main skill = new Activated_Main();
      return skill;
    }

    // 親から呼ばれるまず最初のメソッド
    public override SKILL_TYPE GetSkillType()
    {
      return SKILL_TYPE.ACTIVATED_MAIN;
    }

    // スキルエフェクト演出
    public override void PlaySkillEffect()
    {
      EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot() );
    }
    
    // スキルエフェクト演出中か
    public override bool IsPlayEffect()
    {
      return (false);
    }



    /// <summary>
    /// スキルチェック
    /// </summary>
    // スキルフロー進行中か
    public override bool IsRunning( Player current_player, Player target_player )
    {
      if( m_State != STATE.NONE )
      {
        return (true);
      }
      
      return (false);
    }

    // スキルを実行するか
    public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
    {
      // While idle, the skill is armed only in the MAIN phase, on current_player's turn, with this
      // card in the HERO position and at least one matching hand card; the first match records the
      // turn and returns SetReady(true)'s result.
      if( m_State == STATE.NONE )
      {
        if( state_info.Phase != Battle.StateInfo.PHASE.MAIN )
        {
          return (SetReady( false ));
        }
        
        if( IsCurrentTurn( state_info, current_player ) == false )
        {
          return (SetReady( false ));
        }
        
        // ヒーローズポジションチェック
        if( this.Info.Position != CardInfo.POSITION.HERO )
        {
          return (SetReady( false ));
        }
        
        // 手札条件一致確認
        for( int i = 0; i < current_player.HandCard.Count; ++i )
        {
          if( CardTable.IsContainChar( current_player.HandCard[ i ].CharaID, TARGET_CHARA_ID ) )
          {
            m_ExecTurn = state_info.Turn;
            m_StateInfo = state_info;

            return (SetReady( true ));
          }
        }

        return (SetReady( false ));
      }
      else
      {
        // Once the flow has left NONE, a call in the arming turn returns SetReady(false)'s result;
        // a call in any other turn returns true without calling SetReady.
        if( m_ExecTurn == state_info.Turn )
        {
          return (SetReady( false ));
        }
      }
      
      
      return (true);
    }

    // スキルフロー開始
    public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
    {
      // Only an idle skill starts; otherwise Stop forces NONE and false is returned.
      if( m_State == STATE.NONE )
      {
        // ステップ更新
        this.PlayLogInfo = log;

        bool is_play_log = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );

        if( !is_play_log )
        {
          // On the replaying side the hand choice is taken from the log, so the flow starts with
          // the other client's selection already set.
          m_HandToDrop.m_SelectHandIndex = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0054.SELECT_HAND_INDEX ];
        }
        
        m_HandToDrop.TargetType = HandToDrop.TARGET.CHARA;
        m_HandToDrop.CharaID    = TARGET_CHARA_ID;
        m_HandToDrop.StartFlow( is_play_log );
        m_State = STATE.FADE;
        
        // Readiness is cleared once the flow has begun.
        SetReady( false );

        return (true);
      }
      
      // 起動しない
      Stop();
      return (false);
    }
    
    // スキルフロー中
    public override bool Update( PhaseBase phase, Player current_player, Player target_player )
    {
      // Each call handles the current state once and returns true only in END, so the caller has
      // to keep calling until then.
      bool is_step_end = false;

      switch( m_State )
      {
        case STATE.FADE:
          // お互いのトランクスフェードイン
          Field.Instance.m_FieldUI.FadeIn( 0.4f );
          m_State = STATE.HAND_DROP;
        break;

        case STATE.HAND_DROP:
          // ドロップにセットされたトランクスを選択させる
          if( m_HandToDrop.UpdateFlow( this.Info, current_player ) )
          {
            // The logging side stores only the hand index here; AddLog is deferred until the
            // character choice (or the empty-opponent branch) fills slot 4, so a single log entry
            // carries both choices.
            if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
            {
              this.PlayLogInfo.Param[ (int)SKILL_PARAM_0054.SELECT_HAND_INDEX ] = m_HandToDrop.m_SelectHandIndex;
            }

            int op_chara_num = 0;
            // Every opponent character card is moved to the BattleTop layer and counted, so
            // op_chara_num equals CharacterCard.Count; for example, two cards give 2, and zero
            // skips the drop step.
            for( int i = 0; i < target_player.CharacterCard.Count; ++i )
            {
              target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
              ++op_chara_num;
            }

            if( op_chara_num > 0 )
            {
              bool is_play_log = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );
              
              if( !is_play_log )
              {
                // On the replaying side slot 0 of the selection is filled from the logged
                // character index before the flow starts.
                m_TargetCharaToDrop.m_SelectCharaIndex[ 0 ] = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0054.SELECT_CHARACTER_INDEX ];
              }

              // 相手はキャラ破棄
              m_TargetCharaToDrop.StartFlow( is_play_log, DROP_NUM, false, this.StateInfo.IsBattleChange, false );
              m_State = STATE.CHARA_DROP;
            }
            else
            {
              // 相手はLVしてないからキャラ破棄対象がないから何もしない
              if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
              {
                // -1 records that no character was chosen, and the entry is logged here because
                // CHARA_DROP never runs on this path.
                this.PlayLogInfo.Param[ (int)SKILL_PARAM_0054.SELECT_CHARACTER_INDEX ] = -1;
                PlayLog.Instance.AddLog( this.PlayLogInfo );
              }

              // 終了演出
              Field.Instance.m_FieldUI.FadeOut();
              m_State = STATE.FADEOUT;
            }
          }
        break;

        case STATE.CHARA_DROP:
          // 相手のキャラを選択させる
          if( m_TargetCharaToDrop.UpdateFlow( this.Info, current_player, target_player ) )
          {
            if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
            {
              this.PlayLogInfo.Param[ (int)SKILL_PARAM_0054.SELECT_CHARACTER_INDEX ] = m_TargetCharaToDrop.m_SelectCharaIndex[ 0 ];
              PlayLog.Instance.AddLog( this.PlayLogInfo );
            }
            
            // Only a real selection has a card to move back to Default right away; the FADEOUT
            // step then resets every card still in the opponent's character list.
            if( m_TargetCharaToDrop.m_SelectCharaIndex[ 0 ] != -1 )
            {
              // 相手のレイヤー戻し
              m_TargetCharaToDrop.m_SelectCard[ 0 ].SetLayer( LayerMask.NameToLayer( "Default" ) );
            }
            
            // 終了演出
            Field.Instance.m_FieldUI.FadeOut();
            m_State = STATE.FADEOUT;
          }
        break;

        case STATE.FADEOUT:
          // Waits over as many calls as needed until the fade ends, then returns all opponent
          // character cards to Default before reaching END.
          if( Field.Instance.m_FieldUI.IsFadeActive() == false )
          {
            // 相手のレイヤー戻し
            for( int i = 0; i < target_player.CharacterCard.Count; ++i )
            {
              target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
            }
            
            m_State = STATE.END;
          }
        break;

        case STATE.END:
          is_step_end = true;
        break;
      }
      
      return (is_step_end);
    }

    // スキルフロー強制終了
    public override void Stop()
    {
      // Drops straight to NONE from any state, so IsRunning turns false and IsExecute can arm the
      // skill again.
      m_State = STATE.NONE;
    }

    // リセット
    public override void Reset()
    {
      this.Stop();
    }
  }

  /// <summary>
  /// 起動バトル
  /// </summary>
  public class Activated_Battle : SkillBase
  {
    // スキル独自パラメーター
    public enum Skill_0054
    {
      /// <summary>
      /// Uses the same slot 3 as the main-phase skill for the chosen hand card.
      /// </summary>
      SELECT_HAND_INDEX = 3,          // 選択した手札(ドロップゾーン)
    };
    
    // スキルフロー用ステート
    private enum STATE
    {
      /// <summary>
      /// UP_WAITING means the power boost has been applied and is still active; only PowerReset
      /// removes it and moves the skill to END.
      /// </summary>
      NONE = 0,
      FADE,
      HAND_DROP,
      UP_PARAM,
      UP_WAITING,
      END,
    }
    STATE                   m_State;
    StateInfo               m_StateInfo;
    int                     m_ExecTurn;

    Player                  m_CurrentPlayer;
    /// <summary>
    /// PowerReset takes no parameters, so BattleFieldPowerDown uses the players saved by Start.
    /// </summary>
    Player                  m_TargetPlayer;
    
    // 修正値
    private const int POWER_UP_PARAM = 5000;
    
    // 条件チェック用キャラID
    private string TARGET_CHARA_ID   = "孫悟天";


    // 演出 エネルギードロップフロー
    HandToDrop              m_HandToDrop = new HandToDrop();


    // コンストラクタ
    public Activated_Battle() : base()
    {
    }

    // 生成
    public static SkillBase Create()
    {
      Activated_Battle skill = new Activated_Battle();
      return skill;
    }

    // 親から呼ばれるまず最初のメソッド
    public override SKILL_TYPE GetSkillType()
    {
      return SKILL_TYPE.ACTIVATED_BATTLE;
    }

    // スキルエフェクト演出
    public override void PlaySkillEffect()
    {
      EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot() );
    }

    // スキルエフェクト演出中か
    public override bool IsPlayEffect()
    {
      return (false);
    }

    /// <summary>
    /// スキルチェック
    /// </summary>
    // スキルフロー進行中か
    public override bool IsRunning( Player current_player, Player target_player )
    {
      if( m_State != STATE.NONE )
      {
        return (true);
      }
      
      return (false);
    }

    // スキルを実行するか
    public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
    {
      // Refreshed on every call, before any check, so UP_PARAM and PowerReset work with the latest
      // state info.
      m_StateInfo = state_info;

      if( m_State == STATE.NONE )
      {
        // 効果が無効な状態か
        if( IsEnableSkill( current_player, target_player ) == false )
        {
          return (SetReady( false ));
        }

        // Only the BATTLE and DEFENSE phases qualify; in DEFENSE the turn check is made against
        // target_player, and otherwise against current_player.
        if( state_info.Phase != Battle.StateInfo.PHASE.BATTLE && state_info.Phase != Battle.StateInfo.PHASE.DEFENSE )
        {
          return (SetReady( false ));
        }
        
        if( state_info.Phase != Battle.StateInfo.PHASE.DEFENSE )
        {
          if( IsCurrentTurn( state_info, current_player ) == false )
          {
            return (SetReady( false ));
          }
        }
        else
        {
          if( IsCurrentTurn( state_info, target_player ) == false )
          {
            return (SetReady( false ));
          }
        }
        
        // ヒーローズポジションチェック
        if( this.Info.Position != CardInfo.POSITION.HERO )
        {
          return (SetReady( false ));
        }

        // 手札条件一致確認
        for( int i = 0; i < current_player.HandCard.Count; ++i )
        {
          if( CardTable.IsContainChar( current_player.HandCard[ i ].CharaID, TARGET_CHARA_ID ) )
          {
            m_ExecTurn = state_info.Turn;
            return (SetReady( true ));
          }
        }

        return (SetReady( false ));
      }
      else
      {
        // While active, each call made in current_player's battle phase runs PowerReset; that call
        // does nothing unless the skill is in UP_WAITING, where it removes the boost and moves to
        // END.
        if( IsCurrentBattlePhase( state_info, current_player ) )
        {
          // 終了演出
          this.PowerReset();
        }
        
        // END returns true only once IsEndTurn holds; every other active case falls through to
        // SetReady(false)'s result.
        if( m_State == STATE.END )
        {
          // 終了時のステップかつターンエンドフェイズになったら初期化しても大丈夫
          if( IsEndTurn( state_info ) )
          {
            return (true);
          }
        }
      }
      
      return (SetReady( false ));
    }

    // スキルフロー開始
    public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
    {
      // The players are saved before the idle check, so they are overwritten even when Start
      // refuses.
      m_CurrentPlayer = current_player;
      m_TargetPlayer  = target_player;

      if( m_State == STATE.NONE )
      {
        // ステップ更新
        this.PlayLogInfo = log;

        bool is_play_log = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );

        if( !is_play_log )
        {
          // On the replaying side the logged hand index is seeded into the flow, as in the
          // main-phase skill.
          m_HandToDrop.m_SelectHandIndex = this.PlayLogInfo.Param[ (int)Skill_0054.SELECT_HAND_INDEX ];
        }
        
        m_HandToDrop.TargetType = HandToDrop.TARGET.CHARA;
        m_HandToDrop.CharaID    = TARGET_CHARA_ID;
        m_HandToDrop.StartFlow( is_play_log );
        m_State = STATE.FADE;
        
        SetReady( false );

        return (true);
      }
      
      // 起動しない
      Stop();
      return (false);
    }
    
    // スキルフロー中
    public override bool Update( PhaseBase phase, Player current_player, Player target_player )
    {
      bool is_step_end = false;

      switch( m_State )
      {
        case STATE.FADE:
          // フェードイン
          Field.Instance.m_FieldUI.FadeIn( 0.4f );
          m_State = STATE.HAND_DROP;
        break;

        case STATE.HAND_DROP:
          // ドロップにセットする孫悟天を選択させる
          if( m_HandToDrop.UpdateFlow( this.Info, current_player ) )
          {
            // 終了演出
            Field.Instance.m_FieldUI.FadeOut();

            if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
            {
              this.PlayLogInfo.Param[ (int)Skill_0054.SELECT_HAND_INDEX ] = m_HandToDrop.m_SelectHandIndex;
              // The log entry is added as soon as the hand choice is known, because this skill
              // records no second choice.
              PlayLog.Instance.AddLog( this.PlayLogInfo );
            }
            
            m_State = STATE.UP_PARAM;
          }
        break;
        
        case STATE.UP_PARAM:
          // Applies the boost once, using the state info last stored by IsExecute, and then parks
          // in UP_WAITING.
          this.BattleFieldPowerUp( m_StateInfo, current_player, target_player, POWER_UP_PARAM );
          m_State = STATE.UP_WAITING;
        break;
        
        case STATE.UP_WAITING:
        // Both states report the step as finished, but UP_WAITING keeps IsRunning true until
        // PowerReset or Reset removes the boost.
        case STATE.END:
          is_step_end = true;
        break;
      }
      
      return (is_step_end);
    }

    // スキルフロー強制終了
    public override void Stop()
    {
      // Only END goes back to NONE; in any other state Stop leaves the flow unchanged, so a
      // boosted skill has to pass through PowerReset first.
      switch( m_State )
      {
        case STATE.END:
          m_State = STATE.NONE;
        break;
      }
    }

    // リセット
    public override void Reset()
    {
      // PowerReset has to run while m_State still shows UP_WAITING; forcing NONE first would skip
      // BattleFieldPowerDown and leave the boost applied.
      PowerReset();
      m_State = STATE.NONE;
    }
    
    private void PowerReset()
    {
      if( m_State == STATE.UP_WAITING )
      {
        // 戦闘中だったら効果下げて終了させる
        this.BattleFieldPowerDown( m_StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM );
        m_State = STATE.END;
      }
    }
  }
}
