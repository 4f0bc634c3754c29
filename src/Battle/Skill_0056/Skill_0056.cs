/*
 * Attack sets DefaultAttack constants. Automatic is an automatic skill that has one opponent
 * character card chosen and sent through TargetCharaToBreak toward the ENERGY position. IsExecute
 * accepts whenever the skill is idle, Start moves it to FADE, and Update advances the states one
 * call at a time. The client whose ID matches the PlayPlayerID stored in m_StateInfo makes the
 * selection and logs it. The other client waits in CHARA_BREAK_WAIT for a SKILL log entry and
 * replays the index it carries.
 */
using UnityEngine;

namespace Battle.Skill_0056
{
  /// <summary>
  /// 攻撃制御
  /// </summary>
  public class Attack : DefaultAttack
  {
    // ドロー数
    private const int    DRAW_PARAM   = 1;
    // パワー
    private const int    POWER_UP_PARAM    = 3000;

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
  /// 自動
  /// </summary>
  public class Automatic : SkillBase
  {
    // スキル独自パラメーター
    public enum SKILL_PARAM_0056
    {
      /// <summary>
      /// Slot 3 of PlayLogInfo.Param carries the chosen opponent character index between the two
      /// clients.
      /// </summary>
      SELECT_CHARACTER_INDEX   = 3,   // 選択したキャラIndex
    };

    // スキルフロー用ステート
    private enum STATE
    {
      NONE = 0,
      FADE,
      CHARA_BREAK,
      CHARA_BREAK_WAIT,
      CHARA_BREAK_END,
      END,
    }
    STATE                   m_State;
    StateInfo               m_StateInfo;

    TargetCharaToBreak      m_TargetCharaToBreak = new TargetCharaToBreak();


    public Automatic() : base()
    {
    }

    // 生成
    public static SkillBase Create()
    {
      Automatic skill = new Automatic();
      return skill;
    }

    // 親から呼ばれるまず最初のメソッド
    public override SKILL_TYPE GetSkillType()
    {
      return SKILL_TYPE.AUTOMATIC;
    }

    // スキルエフェクト演出
    public override void PlaySkillEffect()
    {
      EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot() );
    }

    // スキルエフェクト演出中か
    public override bool IsPlayEffect()
    {
      // Reports an effect as playing only in FADE, that is, between Start and the first Update
      // call.
      return (m_State == STATE.FADE);
    }

    /// <summary>
    /// スキルチェック
    /// </summary>
    // スキルを実行するか
    public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
    {
      // Only an idle skill accepts, and it captures the state info that later decides which client
      // chooses.
      if( m_State == STATE.NONE )
      {
        m_StateInfo = state_info;
        return (true);
      }
      
      return (false);
    }

    // スキルフロー開始
    public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
    {
      if( m_State == STATE.NONE )
      {
        m_State = STATE.FADE;
        return (true);
      }
      
      return (false);
    }
    
    // スキルフロー中
    public override bool Update( PhaseBase phase, Player current_player, Player target_player )
    {
      bool is_step_end = false;
      
      switch( m_State )
      {
        case STATE.FADE:
          // 相手のキャラ選択→ダウン処理
          int op_chara_num = 0;
          for( int i = 0; i < target_player.CharacterCard.Count; ++i )
          {
            target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
            ++op_chara_num;
          }
          
          if( op_chara_num > 0 )
          {
            // アクションボタンを無効化
            Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );
            Field.Instance.m_HandScrollList.End();
            
            // The side whose ID matches the recorded playing player makes the choice; the other
            // side only waits.
            if( m_StateInfo.PlayPlayerID == current_player.Info.ID )
            {
              // フェードイン
              Field.Instance.m_FieldUI.FadeIn( 0.4f );
            
              // PlayLogInfo作成
              this.PlayLogInfo = new PlayLogInfo( m_StateInfo );
              this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;  // スキル演出タイプに変更
              
              // Passes true where the other skills pass is_play_log, and a count of 1.
              m_TargetCharaToBreak.StartFlow( true, 1, false, this.StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
              m_State = STATE.CHARA_BREAK;
            }
            else
            {
              // キャラクター選択の待機
              m_State = STATE.CHARA_BREAK_WAIT;
            }
          }
          else
          {
            // 相手のレベルがアップしてない時は何もしない
            m_State = STATE.END;
          }
        break;

        case STATE.CHARA_BREAK_WAIT:
          // 相手のキャラ選択をネット対戦相手からしてもらう（操作してない側）
          if( Setting.Instance.m_IsPvp == false)
          {
            // ログ登録
            PlayLogInfo log = new PlayLogInfo(m_StateInfo.Clone());
            log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
            log.LogType = PlayLogInfo.TYPE.SKILL;  // スキル演出タイプに変更
            log.Param[ (int)SKILL_PARAM_0056.SELECT_CHARACTER_INDEX ] = 0;
            PlayLog.Instance.AddLog( log );
          }
          
          // The chess clock runs for this card's player type while waiting and is stopped as soon
          // as a log entry arrives.
          if( ChessClock.Instance.IsStop() )
          {
            ChessClock.Instance.CountStart( this.Info.PlayerType );
          }

          // ログから待機
          PlayLogInfo play_log = PlayLog.Instance.GetLog();
          // When GetLog returns null, the state stays in CHARA_BREAK_WAIT and is checked again on
          // the next call.
          if( play_log != null )
          {
            ChessClock.Instance.StopTime();
            if( play_log.LogType == PlayLogInfo.TYPE.SKILL )
            {
              // スキル動作
              this.PlayLogInfo = play_log;
              m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ] = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0056.SELECT_CHARACTER_INDEX ];
              // false marks the replaying side, which uses the index just read from the log.
              m_TargetCharaToBreak.StartFlow( false, 1, false, this.StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
              m_State = STATE.CHARA_BREAK;
            }
            else
            {
              // ここに入ったらやばい
              phase.CommonPlayLogSetting( play_log );
            }
          }
        break;
        
        case STATE.CHARA_BREAK:
          // エネルギー処理フロー
          if( m_TargetCharaToBreak.UpdateFlow( this.Info, current_player, target_player ) )
          {
            if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
            {
              this.PlayLogInfo.Param[ (int)SKILL_PARAM_0056.SELECT_CHARACTER_INDEX ] = m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ];
              PlayLog.Instance.AddLog( this.PlayLogInfo );
            }

            // 終了演出
            Field.Instance.m_FieldUI.FadeOut();
            m_State = STATE.CHARA_BREAK_END;
          }
        break;

        case STATE.CHARA_BREAK_END:
          // 相手のキャラクターレイヤー解除
          for( int i = 0; i < target_player.CharacterCard.Count; ++i )
          {
            target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
          }

          m_State = STATE.END;
          break;

        case STATE.END:
          // END keeps returning true on every call, because this class never moves back to NONE.
          is_step_end = true;
        break;
      }

      return (is_step_end);
    }
  }
}
