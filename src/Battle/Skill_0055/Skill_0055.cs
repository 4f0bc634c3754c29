/*
 * Three skills for one card. Attack and Evolution only pass constants to their base classes'
 * SetParam. Activated is a state machine that the caller drives. IsExecute arms it on
 * current_player's turn in the MAIN phase, and Start begins a LifeDrawToHand flow with
 * LEVEL_BORDER. Repeated Update calls then do one of two things. If the opponent has character
 * cards, they run a TargetCharaToBreak selection aimed at the ENERGY position, fade out, restore
 * the layers and finish. Otherwise they finish at once. The chosen character index goes through
 * PlayLogInfo.Param so that the replaying client applies the same choice.
 */
using UnityEngine;

namespace Battle.Skill_0055
{
  /// <summary>
  /// 攻撃制御
  /// </summary>
  public class Attack : DefaultAttack
  {
    // ドロー数
    private const int    DRAW_PARAM        = 1;
    // パワー
    private const int    POWER_UP_PARAM    = 5000;

    // コンストラクタ
    public Attack() : base()
    {
    }

    // 生成
    public static SkillBase Create()
    {
      Attack skill = new Attack();
      skill.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );
      
      return skill;
    }
  }

  /// <summary>
  /// 起動
  /// </summary>
  public class Activated : SkillBase
  {
    // スキル独自パラメーター
    public enum SKILL_PARAM_0055
    {
      /// <summary>
      /// Slot 3 of PlayLogInfo.Param holds the chosen opponent character, with -1 meaning none.
      /// </summary>
      SELECT_CHARACTER_INDEX   = 3,   // 選択したキャラIndex
    };

    // 条件チェック用レベル
    private const int LEVEL_BORDER = 1;  // レベル1の時のみON

    // スキルフロー用ステート
    private enum STATE
    {
      NONE = 0,
      LIFE_DRAW,
      CHARA_BREAK,
      FADEOUT,
      END,
    }
    STATE                   m_State;
    int                     m_ExecTurn;
    StateInfo               m_StateInfo;


    // 演出 ライフエンド→ハンド分岐フロー
    LifeDrawToHand          m_LifeDrawToHand = new LifeDrawToHand();
    TargetCharaToBreak      m_TargetCharaToBreak = new TargetCharaToBreak();
    


    // コンストラクタ
    public Activated() : base()
    {
    }

    // 生成
    public static SkillBase Create()
    {
      Activated skill = new Activated();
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
        
        // No position or hand check is made: any MAIN-phase call on current_player's turn arms the
        // skill and records the turn.
        m_ExecTurn    = state_info.Turn;
        m_StateInfo   = state_info;
        
        return (SetReady( true ));
      }
      else
      {
        // While the flow is active, a call in the arming turn returns SetReady(false)'s result,
        // and calls in later turns return true.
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
      if( m_State == STATE.NONE )
      {
        // ステップ更新
        this.PlayLogInfo = log;

        // When the logging player has exactly one life card, a -1 character index is logged as
        // soon as the skill starts.
        if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) && current_player.LifeCard.Count == 1 )
        {
          this.PlayLogInfo.Param[ (int)SKILL_PARAM_0055.SELECT_CHARACTER_INDEX ] = -1;
          PlayLog.Instance.AddLog( this.PlayLogInfo );
        }
        
        m_LifeDrawToHand.StartFlow( LEVEL_BORDER );
        m_State = STATE.LIFE_DRAW;
        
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
        case STATE.LIFE_DRAW:
          // Runs once the life draw flow reports done; then every opponent character card is
          // lifted to BattleTop and counted.
          if( m_LifeDrawToHand.UpdateFlow( phase, current_player, target_player ) )
          {
            int op_chara_num = 0;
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
                // The replaying side seeds the selection with the logged index before the break
                // flow starts.
                m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ] = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0055.SELECT_CHARACTER_INDEX ];
              }
              
              // フェードイン
              Field.Instance.m_FieldUI.FadeIn( 0.4f );
              
              // 通常ダウン演出
              m_TargetCharaToBreak.StartFlow( is_play_log, LEVEL_BORDER, false, this.StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
              m_State = STATE.CHARA_BREAK;
            }
            else
            {
              // 相手はLVしてないからキャラ破棄対象がないから何もしない
              if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
              {
                // No fade was started on this path, so the state goes straight to END instead of
                // FADEOUT.
                this.PlayLogInfo.Param[ (int)SKILL_PARAM_0055.SELECT_CHARACTER_INDEX ] = -1;
                PlayLog.Instance.AddLog( this.PlayLogInfo );
              }
              
              // 何もせず正常終了
              m_State = STATE.END;
            }
          }
        break;
        
        case STATE.CHARA_BREAK:
          // キャラ選択→キャラダウン
          // １枚セットされたキャラを選択させる
          if( m_TargetCharaToBreak.UpdateFlow( this.Info, current_player, target_player ) )
          {
            if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
            {
              // Only the logging side writes the chosen index and adds the entry.
              this.PlayLogInfo.Param[ (int)SKILL_PARAM_0055.SELECT_CHARACTER_INDEX ] = m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ];
              PlayLog.Instance.AddLog( this.PlayLogInfo );
            }
            
            // 終了演出
            Field.Instance.m_FieldUI.FadeOut();
            m_State = STATE.FADEOUT;
          }
        break;

        case STATE.FADEOUT:
          // Waits across calls for the fade to end, then puts every opponent character card back
          // on the Default layer.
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
      // Forces NONE from any state, which lets IsExecute arm the skill again.
      m_State = STATE.NONE;
    }

    // リセット
    public override void Reset()
    {
      this.Stop();
    }
  }

  /// <summary>
  /// 進化制御
  /// </summary>
  public class Evolution : DefaultEvolution
  {
    // ドロー数
    private const int    DRAW_NUM          = 0;
    // ドロー後のライフ枚数制限
    private const int    LIFE_BORDER       = 4;

    // コンストラクタ
    public Evolution() : base()
    {
    }

    // 生成
    public static SkillBase Create()
    {
      Evolution skill = new Evolution();
      // Passes DRAW_NUM 0 and LIFE_BORDER 4 to the shared evolution setup.
      skill.SetParam( LIFE_BORDER, DRAW_NUM, TYPE.HAND );
      
      return skill;
    }
  }
}
