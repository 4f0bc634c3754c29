/*
 * Drives one battle card's object in the scene. It places, rotates and scales the card from its
 * CardInfo zone and state, animates each change with LeanTween, chooses which faces and stat
 * plates are visible, and fades the card's alpha for selection and dimming. Each frame, Update
 * calls UpdateBase. UpdateBase starts the tweens once per MOVE request, guarded by MOVE_START, and
 * clears MOVE when neither IS_TRANS nor IS_ROTATE remains set. It then checks face visibility, the
 * dim alpha, the upgrade aura and the nested CardStatus, which redraws its plates only while
 * IsUpdateParam is set. SetCard must run before the first Update, because Update reads m_CardInfo
 * and m_CardStatus directly.
 */
using System;
using UnityEngine;
using Battle;

namespace Battle {
  /// <summary>
  /// With this attribute Awake, Update and OnValidate also run in the editor, so the cached
  /// renderers and the sorting layer follow inspector edits.
  /// </summary>
  [ExecuteInEditMode]
  public class Card : MonoBehaviour
  {
    // 選択色
    public static float m_SelectColor = 0f;
    // 色変化フラグ
    public static bool m_SelectFlush = true;

    // 選択状態の時のオフセット
    private const float SELECT_OFFSET_Y = 70f;

    // 自分のTransform
    private Transform   m_MyTrans;
    // 表面オブジェクト
    public GameObject  m_Front;
    // 裏面オブジェクト
    public GameObject  m_Back;
    // 表面レンダラー
    private Renderer   m_FrontRenderer;
    // 裏面レンダラー
    private Renderer   m_BackRenderer;
    // 表面のマテリアル
    private Material   m_FrontMaterial;
    // 裏面のマテリアル
    private Material   m_BackMaterial;

    // ソートレイヤー
    [SerializeField]
    [SortingLayer]
    public string      m_SortingLayer;

    // パワーオブジェクト
    [SerializeField]
    protected GameObject m_PowerPlate;
    // コストオブジェクト
    [SerializeField]
    protected GameObject m_CostPlate;
    // コンボオブジェクト
    [SerializeField]
    protected GameObject m_ComboPlate;
    // スキルオブジェクト
    [SerializeField]
    protected GameObject m_SkillPlate;
    // 選択オブジェクト
    [SerializeField]
    protected GameObject m_SelectPlate;
    // 進化オブジェクト
    [SerializeField]
    protected GameObject m_EvolutionPlate;
    // 防壁オブジェクト
    [SerializeField]
    protected GameObject m_BarricadePlate;
    // 防壁解除オブジェクト
    [SerializeField]
    protected GameObject m_OffBarricadePlate;
    // 選択された数
    [SerializeField]
    protected MenuText m_SelectNumber;

    // ステータス
    public Card.CardStatus m_CardStatus;

    // カードの見た目
    public class CardStatus
    {
      // ルート
      private GameObject m_Root;
      // カメラ
      private Camera m_MainCamera;
      // コストの色
      private SpriteRenderer[] m_CostColor = new SpriteRenderer[Defines.COST_COLOR_MAX];
      // パワーオブジェクト
      private GameObject m_PowerPlate;
      // コストオブジェクト
      private GameObject m_CostPlate;
      // コンボオブジェクト
      private GameObject m_ComboPlate;
      // スキルオブジェクト
      private GameObject m_SkillPlate;
      // 進化オブジェクト
      private GameObject m_EvolutionPlate;
      // 防壁オブジェクト
      private GameObject m_BarricadePlate;
      // 防壁解除オブジェクト
      private GameObject m_OffBarricadePlate;
      // パワー
      private MenuText   m_PowerText;
      // コスト
      private MenuText   m_CostText;
      // コンボコスト
      private MenuText   m_ComboCostText;
      // コンボパワー
      private MenuText   m_ComboPowerText;
      // エクストラか
      private bool m_IsExtra;
      // アップグレードのコスト情報
      private CardInfo.CostInfo m_UpgradeCost;
      // ユニオンのコスト情報
      private CardInfo.CostInfo m_UnionCost;

      // コンストラクタ
      public CardStatus(GameObject root, Card card, CardInfo info)
      {
        // The power and skill plates are used without null checks, so the prefab must assign them.
        // The cost, combo, evolution and barricade plates are optional. Every plate starts hidden
        // and is shown later by SetRenderEnable or UpdateView.
        m_Root = root;
        m_MainCamera = CCameraControl.Instance.GetCamera("MainCamera");
        m_CostPlate  = card.m_CostPlate;
        m_PowerPlate = card.m_PowerPlate;
        m_ComboPlate = card.m_ComboPlate;
        m_SkillPlate = card.m_SkillPlate;
        m_EvolutionPlate = card.m_EvolutionPlate;
        m_BarricadePlate = card.m_BarricadePlate;
        m_OffBarricadePlate = card.m_OffBarricadePlate;

        if (m_CostPlate != null) {
          // Transform.Find returns null for a missing child, so the cost plate needs children
          // named CostText and CostColor_0 up to COST_COLOR_MAX-1. Otherwise the .gameObject
          // access throws.
          m_CostText = m_CostPlate.transform.Find("CostText").gameObject.GetComponent<MenuText>();
          for (int i = 0; i < Defines.COST_COLOR_MAX; ++i) {
            m_CostColor[i] = m_CostPlate.transform.Find(string.Format("CostColor_{0}", i)).gameObject.GetComponent<SpriteRenderer>();
            m_CostColor[i].enabled = false;
          }
          // The pips are filled from the card's own cost before the plate is hidden, so they are
          // already correct when the plate is first shown.
          SetCostPlate(info.Cost, info.CostColor);
          m_CostPlate.SetActive(false);
        }

        m_PowerText  = m_PowerPlate.transform.Find("PowerText").gameObject.GetComponent<MenuText>();
        m_PowerText.SetText(info.Power.ToString());
        m_PowerText.SetSortingLayer("Card");
        m_PowerPlate.SetActive(false);

        if (m_ComboPlate != null) {
          m_ComboCostText  = m_ComboPlate.transform.Find("CostText").gameObject.GetComponent<MenuText>();
          m_ComboPowerText = m_ComboPlate.transform.Find("PowerText").gameObject.GetComponent<MenuText>();
          m_ComboCostText.SetText(info.ComboCost.ToString());
          // The combo power is shown with a leading plus: a ComboPower of 2 reads "+2".
          m_ComboPowerText.SetText("+" + info.ComboPower.ToString());
          m_ComboCostText.SetSortingLayer("Card");
          m_ComboPowerText.SetSortingLayer("Card");
          m_ComboPlate.SetActive(false);
        }

        m_SkillPlate.SetActive(false);

        if (m_EvolutionPlate != null) {
          m_EvolutionPlate.SetActive(false);
        }

        if (m_BarricadePlate != null) {
          // For ENEMY_1 cards, the z component of the plate's local rotation is set to 180, the
          // same value UpdateView uses for untouched enemy barricades. Other players keep the
          // prefab's rotation.
          Quaternion rotate = m_BarricadePlate.transform.localRotation;
          if (info.PlayerType == Defines.PLAYER.ENEMY_1) {
            rotate.z = 180f;
          }
          m_BarricadePlate.transform.localRotation = rotate;
          m_BarricadePlate.SetActive(false);
        }

        if (m_OffBarricadePlate != null) {
          Quaternion rotate = m_OffBarricadePlate.transform.localRotation;
          if (info.PlayerType == Defines.PLAYER.ENEMY_1) {
            rotate.z = 180f;
          }
          m_OffBarricadePlate.transform.localRotation = rotate;
          m_OffBarricadePlate.SetActive(false);
        }

        // アップグレードとユニオンのコストを取っておく
        for (int i = 0; i < info.SkillList.Count; ++i) {
          // Only skills that cast to DefaultUpgrade or DefaultUnion supply a cost. If several
          // match, the last one in SkillList wins. UpdateParam shows these costs while
          // UPGRADE_SELECT or UNION_SELECT is set.
          if (info.SkillList[i].GetSkillType() == SKILL_TYPE.UPGRADE) {
            DefaultUpgrade skill = info.SkillList[i] as DefaultUpgrade;
            // モチーフアップグレード
            if (skill != null) {
              m_UpgradeCost = skill.CostList;
            }
          }
          else if (info.SkillList[i].GetSkillType() == SKILL_TYPE.UNION) {
            DefaultUnion skill = info.SkillList[i] as DefaultUnion;
            // ユニオン
            if (skill != null) {
              m_UnionCost = skill.CostList;
            }
          }
        }

        // エクストラカードなら
        m_IsExtra = info.Type == "3";

      }

      // ソートレイヤー設定
      public void SetSortingLayer(string name)
      {
        // Only the text and pip renderers change layer here. The plate objects themselves are not
        // touched.
        m_PowerText.SetSortingLayer(name);
        if (m_CostPlate != null) {
          m_CostText.SetSortingLayer(name);
          for (int i = 0; i < 6; ++i) {
            m_CostColor[i].sortingLayerName = name;
          }
        }
        if (m_ComboPlate != null) {
          m_ComboCostText.SetSortingLayer(name);
          m_ComboPowerText.SetSortingLayer(name);
        }
      }

      // RenderEnable設定
      public void SetRenderEnable(bool enable)
      {
        // This only switches plates on or off as a group, and an extra card's power plate is left
        // as it is. Barricade plates are not affected. UpdateView later refines which plates each
        // zone shows.
        if (m_CostPlate != null) {
          m_CostPlate.SetActive(enable);
        }
        m_SkillPlate.SetActive(enable);
        if (!m_IsExtra) {
          m_PowerPlate.SetActive(enable);
        }
        if (m_EvolutionPlate != null) {
          m_EvolutionPlate.SetActive(enable);
        }
        if (m_ComboPlate != null) {
          m_ComboPlate.SetActive(enable);
        }
      }

      // カード表示更新
      public void UpdateView(CardInfo info)
      {
        // The skill, evolution and barricade markers are reset to hidden first, and the skill
        // plate's y is reset to 0. Only markers that the current state earns are switched back on.
        // The zone switch below runs after this and can hide the skill plate again.
        m_SkillPlate.SetActive(false);
        Vector3 pos = m_SkillPlate.transform.localPosition;
        m_SkillPlate.transform.localPosition = new Vector3(pos.x, 0f, pos.z);
        if (m_EvolutionPlate != null) {
          m_EvolutionPlate.SetActive(false);
        }
        if (m_BarricadePlate != null) {
          m_BarricadePlate.SetActive(false);
        }
        if (m_OffBarricadePlate != null) {
          m_OffBarricadePlate.SetActive(false);
        }
        // プレイヤーであれば
        if (info.PlayerType == Defines.PLAYER.SELF) {
          // Only the SELF player's cards get skill markers. Any one ready activated, battle or
          // double-attack skill shows the skill plate, but only in the CHARACTER or HERO zone. A
          // ready EVOLUTION skill shows the evolution plate in any zone. COOPERATION shows nothing
          // here.
          for (int i = 0; i < info.SkillList.Count; ++i) {
            if (info.SkillList[i].IsReady) {
              // 起動スキルか、戦闘スキルなら
              if (info.SkillList[i].GetSkillType() == SKILL_TYPE.ACTIVATED_MAIN || info.SkillList[i].GetSkillType() == SKILL_TYPE.ACTIVATED_BATTLE) {
                // キャラかヒーローフィールドにいたら
                if (info.Position == CardInfo.POSITION.CHARACTER || info.Position == CardInfo.POSITION.HERO) {
                  m_SkillPlate.SetActive(true);
                }
              }
              else if (info.SkillList[i].GetSkillType() == SKILL_TYPE.EVOLUTION) {
                if (m_EvolutionPlate != null) {
                  m_EvolutionPlate.SetActive(true);
                }
              }
              else if (info.SkillList[i].GetSkillType() == SKILL_TYPE.COOPERATION) {
              }
              else if (info.SkillList[i].GetSkillType() == SKILL_TYPE.DOUBLE_ATTACK) {
                // キャラかヒーローフィールドにいたら
                if (info.Position == CardInfo.POSITION.CHARACTER || info.Position == CardInfo.POSITION.HERO) {
                  m_SkillPlate.SetActive(true);
                }
              }
            }
          }
        }
        // 防壁状態でキャラフィールドにいたら
        if (m_BarricadePlate != null && info.IsState(CardInfo.STATE.BARRIER) && info.Position == CardInfo.POSITION.CHARACTER) {
          // m_BarricadePlate is checked for null here, like the other uses of it.
          m_BarricadePlate.SetActive(true);
                  
          // For an enemy barricade, the card's world z angle picks the flip. Under 5 gives 0, and
          // anything else, such as a rested card at about 270, gives 180.
          Quaternion q = m_BarricadePlate.transform.localRotation;
          if (info.PlayerType == Defines.PLAYER.ENEMY_1) {
            if (info.Card.transform.rotation.eulerAngles.z < 5f) {
              // 攻撃されていない
              q.z = 0f;
            }
            else {
              // 攻撃されている
              q.z = 180f;
            }
          }

          // 回転
          m_BarricadePlate.transform.localRotation = q;
          m_SkillPlate.transform.localPosition = new Vector3(pos.x, 0, pos.z);
        }

        // Each listed zone decides the cost, power and combo plates. UPGRADE, LIFE, NONE, EXTRA
        // and BULLET_SET are not listed, so they keep whatever was shown before.
        switch(info.Position) {
        case CardInfo.POSITION.DECK:
        case CardInfo.POSITION.DROP:
          if (m_CostPlate != null) {
            m_CostPlate.SetActive(false);
          }
          m_PowerPlate.SetActive(false);
          m_SkillPlate.SetActive(false);
          if (m_ComboPlate != null) {
            m_ComboPlate.SetActive(false);
          }
        break;
        case CardInfo.POSITION.BULLET:
          if (m_CostPlate != null) {
            m_CostPlate.SetActive(false);
          }
          m_PowerPlate.SetActive(false);
          m_SkillPlate.SetActive(false);
          if (m_ComboPlate != null) {
            m_ComboPlate.SetActive(true);
          }
          break;
        case CardInfo.POSITION.CHARACTER:
          // 攻撃対象になってたらコスト表示にする
          bool target = false;
          // The current phase object is cast to the class that matches the phase. In any other
          // phase, target stays false.
          StateInfo state_info = Field.Instance.GetStateInfo();
          switch (state_info.Phase) {
          case StateInfo.PHASE.BATTLE:
            {
              PhaseBattle phase = (PhaseBattle)Field.Instance.GetNowPhaseInstance();
              if (phase.IsAttackTarget(info)) {
                target = true;
              }
            }
          break;
          case StateInfo.PHASE.DEFENSE:
            {
              PhaseDefense phase = (PhaseDefense)Field.Instance.GetNowPhaseInstance();
              if (phase.IsAttackTarget(info)) {
                target = true;
              }
            }
          break;
          case StateInfo.PHASE.RESULT:
            {
              PhaseResult phase = (PhaseResult)Field.Instance.GetNowPhaseInstance();
              if (phase.IsAttackTarget(info)) {
                target = true;
              }
            }
          break;
          }

          // During a combo, only attack targets show cost and power, and other characters show
          // just the combo plate. Outside a combo, characters always show cost and power. For
          // example, a non-target character during a combo in BATTLE shows the combo plate only.
          if (state_info.IsCombo) {
            // 攻撃対象であれば
            if (target) {
              if (m_CostPlate != null) {
                m_CostPlate.SetActive(true);
              }
              m_PowerPlate.SetActive(m_IsExtra ? false : true);
              if (m_ComboPlate != null) {
                m_ComboPlate.SetActive(false);
              }
            }
            else {
              if (m_CostPlate != null) {
                m_CostPlate.SetActive(false);
              }
              m_PowerPlate.SetActive(false);
              if (m_ComboPlate != null) {
                m_ComboPlate.SetActive(true);
              }
            }
          }
          else {
            if (m_CostPlate != null) {
              m_CostPlate.SetActive(true);
            }
            m_PowerPlate.SetActive(m_IsExtra ? false : true);
            if (m_ComboPlate != null) {
              m_ComboPlate.SetActive(false);
            }
          }
        break;
        case CardInfo.POSITION.ENERGY:
          if (m_CostPlate != null) {
            m_CostPlate.SetActive(false);
          }
          m_PowerPlate.SetActive(m_IsExtra ? false : true);
          if (m_ComboPlate != null) {
            m_ComboPlate.SetActive(false);
          }
        break;
        case CardInfo.POSITION.HAND:
          // The combo plate appears on the player's own hand during DEFENSE, or during BATTLE or
          // RESULT while a combo is running. Extra cards show their cost in that case instead.
          // Enemy hand cards show no plates.
          if (info.PlayerType == Defines.PLAYER.SELF) {
            bool flg = false;
            StateInfo state_info2 = Field.Instance.GetStateInfo();
            switch (state_info2.Phase) {
            case StateInfo.PHASE.BATTLE:
              if (state_info2.IsCombo) {
                flg = true;
              }
            break;
            case StateInfo.PHASE.DEFENSE:
              flg = true;
            break;
            case StateInfo.PHASE.RESULT:
              if (state_info2.IsCombo) {
                flg = true;
              }
            break;
            }
            if (flg) {
              if (m_IsExtra) {
                if (m_CostPlate != null) {
                  m_CostPlate.SetActive(true);
                }
                m_PowerPlate.SetActive(false);
                if (m_ComboPlate != null) {
                  m_ComboPlate.SetActive(false);
                }
              }
              else {
                if (m_CostPlate != null) {
                  m_CostPlate.SetActive(false);
                }
                m_PowerPlate.SetActive(false);
                if (m_ComboPlate != null) {
                  m_ComboPlate.SetActive(true);
                }
              }
            }
            else {
              if (m_CostPlate != null) {
                m_CostPlate.SetActive(true);
              }
              m_PowerPlate.SetActive(m_IsExtra ? false : true);
              if (m_ComboPlate != null) {
                m_ComboPlate.SetActive(false);
              }
            }
          }
          else {
            if (m_CostPlate != null) {
              m_CostPlate.SetActive(false);
            }
            m_PowerPlate.SetActive(false);
            if (m_ComboPlate != null) {
              m_ComboPlate.SetActive(false);
            }
          }
        break;
        case CardInfo.POSITION.HERO:
          // A hero only sets its power plate, leaving the cost and combo plates unchanged.
          m_PowerPlate.SetActive(m_IsExtra ? false : true);
        break;
        }
        // 攻撃中であれば
        if (info.IsState(CardInfo.STATE.ATTACK)) {
          // While attacking, non-hero cards re-enable the cost text object but hide every pip, so
          // only the number remains. The cost plate object itself is not activated here.
          m_PowerPlate.SetActive(m_IsExtra ? false : true);
          if (info.Position != CardInfo.POSITION.HERO) {
            if (m_CostPlate != null) {
              m_CostText.gameObject.SetActive(true);
              for (int i = 0; i < 6; ++i) {
                m_CostColor[i].enabled = false;
              }
            }
            if (m_ComboPlate != null) {
              m_ComboPlate.SetActive(false);
            }
          }
        }
      }

      // パラメータの表示更新
      public void UpdateParam(CardInfo info)
      {
        // UpdateView runs first so that plate visibility matches the new state before the texts
        // change. A negative power is shown as "0": a Power of -2 displays 0.
        UpdateView(info);
        m_PowerText.SetText(info.Power < 0 ? "0" : info.Power.ToString());
        // Heroes skip the cost and combo texts.
        if (info.Position != CardInfo.POSITION.HERO) {
          if (m_CostPlate != null) {
            m_CostText.SetText(Math.Max(0, info.Cost).ToString());
            // UPGRADE_SELECT is checked before UNION_SELECT, so a card with both flags shows the
            // upgrade cost.
            if (info.IsState(CardInfo.STATE.UPGRADE_SELECT)) {
              SetCostPlate(m_UpgradeCost.TotalCost, m_UpgradeCost);
            }
            else if (info.IsState(CardInfo.STATE.UNION_SELECT)) {
              SetCostPlate(m_UnionCost.TotalCost, m_UnionCost);
            }
            else {
              SetCostPlate(info.Cost, info.CostColor);
            }
          }
          if (m_ComboPlate != null) {
            m_ComboCostText.SetText(info.ComboCost.ToString());
            m_ComboPowerText.SetText("+" + info.ComboPower.ToString());
          }
        }
      }

      // 更新
      public void Update(CardInfo info)
      {
        // パラメータ更新フラグが立っていれば
        if (info.IsUpdateParam) {
          // Clearing the flag after redrawing makes the redraw happen once per change. UpdateBase
          // reads the same flag for the dim alpha before calling this.
          UpdateParam(info);
          // パラメータ更新フラグを倒す
          info.IsUpdateParam = false;
        }
      }

      // コストプレートの設定
      private void SetCostPlate(int cost, CardInfo.CostInfo cost_info)
      {
        // 一旦非表示
        for (int i = 0; i < Defines.COST_COLOR_MAX; ++i) {
          // Every pip is hidden first, so leftover pips from an earlier, larger cost disappear.
          m_CostColor[i].enabled = false;
        }
        // コスト数を設定して表示する
        m_CostText.SetText(cost.ToString());
        // color_index runs across all four colors, so pips fill in the order red, blue, green,
        // yellow. For example, 2 red and 1 green fill slots 0 and 1 red and slot 2 green, and the
        // rest stay hidden. The total must stay within COST_COLOR_MAX because the index goes
        // straight into the array.
        int color_index = 0;
        int color_num   = 0;
        // 赤
        color_num = cost_info.Get("1"); 
        for (int i = 0; i < color_num; ++i) {
          m_CostColor[color_index].sprite = BattleResource.Instance.GetSprite(SPRITE_NAME.Card_Cost_Red);
          m_CostColor[color_index].enabled = true;
          ++color_index;
        }
        // 青
        color_num = cost_info.Get("2"); 
        for (int i = 0; i < color_num; ++i) {
          m_CostColor[color_index].sprite = BattleResource.Instance.GetSprite(SPRITE_NAME.Card_Cost_Blue);
          m_CostColor[color_index].enabled = true;
          ++color_index;
        }
        // 緑
        color_num = cost_info.Get("3"); 
        for (int i = 0; i < color_num; ++i) {
          m_CostColor[color_index].sprite = BattleResource.Instance.GetSprite(SPRITE_NAME.Card_Cost_Green);
          m_CostColor[color_index].enabled = true;
          ++color_index;
        }
        // 黄
        color_num = cost_info.Get("4"); 
        for (int i = 0; i < color_num; ++i) {
          m_CostColor[color_index].sprite = BattleResource.Instance.GetSprite(SPRITE_NAME.Card_Cost_Yellow);
          m_CostColor[color_index].enabled = true;
          ++color_index;
        }
        // ソート順設定
        m_CostText.SetSortingLayer("Card");
        for (int i = 0; i < 6; ++i) {
          m_CostColor[i].sortingLayerName = "Card";
        }
      }
    }

    /// <summary>
    /// Reads through the virtual GetCardInfo, so an override of that method also changes what Info
    /// returns.
    /// </summary>
    public CardInfo Info  { get { return GetCardInfo(); } }
    /// <summary>
    /// Set by SetCard and read directly each frame by Update.
    /// </summary>
    protected CardInfo m_CardInfo;

    // カメラ情報
    protected Transform m_CamTrans;

    // 変化時のフリップ用フラグ
    protected bool m_IsBillBord = false;

    // 変化時のトランス
    protected LTDescr m_TransLt = null;
    // 変化時の回転
    protected LTDescr m_RotateLt = null;
    // 移動の遅延
    protected float m_Delay = 0f;

    // [ フィールド効果 ] ------------

    // アップグレード時の光のエフェクト
    private ParticleSystem m_UpgradeEffect = null;
    // カードの表示設定
    private readonly Vector3 FieldEffectRot = new Vector3(-70, 0, 0);
    /// <summary>
    /// GetCardEffectRot returns this rotation for rested cards and FieldEffectRot otherwise.
    /// </summary>
    private readonly Vector3 FieldEffectRestRot = new Vector3(0, 90, 290);

    /// <summary>
    /// Cache runs first because renderer references may not be filled yet when the inspector
    /// changes a value in the editor.
    /// </summary>
    private void OnValidate()
    {
      Cache();
      SetSortingLayer(m_SortingLayer);
    }

    //
    // 初期設定
    //
    public virtual void SetCard(CardInfo info, Material back_mat)
    {
      // The info and each of its skills are linked back to this card, so code that holds only a
      // CardInfo or a skill can reach the object.
      this.m_CardInfo = info;
      this.m_CardInfo.Card = this;

      for (int i = 0; i < m_CardInfo.SkillList.Count; ++i) {
        m_CardInfo.SkillList[i].Card = this;
      }

      // 画像設定
      Sprite sprite = SingletonMonoBehaviour<BattleResource>.Instance.GetCardSprite(m_CardInfo.ImageID);
      // In Unity, reading Renderer.material gives this renderer its own material instance, so the
      // texture and later alpha changes affect only this card.
      m_FrontRenderer.material.mainTexture = sprite.texture;
      m_BackRenderer.material = back_mat;
      // ステータスのセットアップ
      this.m_CardStatus = new CardStatus(this.gameObject, this, GetCardInfo());
      // カードの設定
      m_IsBillBord = false;
    }

    // 透明度の設定
    public void SetAlpha(float alpha)
    {
      // Only alpha changes, and the rgb values are kept. Update overwrites both alphas every frame
      // while SELECT or TU_TARGET is set.
      Color col = m_FrontRenderer.material.color;
      col.a = alpha;
      m_FrontRenderer.material.color = col;
      col = m_BackRenderer.material.color;
      col.a = alpha;
      m_BackRenderer.material.color = col;
    }

    // RenderEnable設定
    public void SetRenderEnable(bool enable)
    {
      // m_CardStatus exists only after SetCard, which is why it is null-checked here.
      m_FrontRenderer.enabled = enable;
      m_BackRenderer.enabled = enable;
      if (m_CardStatus != null) {
        m_CardStatus.SetRenderEnable(enable);
      }
    }

    // レイヤー設定
    public void SetLayer(int layer)
    {
      // Applies the layer to this object and every child, plates included.
      UtilityFunc.SetLayerRecursively(gameObject, layer);
    }

    // ソートレイヤー設定
    public void SetSortingLayer(string name)
    {
      // The stored name is what UpdateBase compares with "SelectCard". The status texts keep their
      // own layer.
      m_SortingLayer = name;
      m_FrontRenderer.sortingLayerName = name;
      m_BackRenderer.sortingLayerName = name;
    }

    // ポジションの設定
    public virtual void SetPosition()
    {
      // Snaps the card to its zone without any tween and refreshes the plates immediately.
      CardInfo info = GetCardInfo();
      m_MyTrans.localPosition = GetPositionPos(info);
      m_MyTrans.localRotation = Quaternion.Euler(GetPositionRotate(info));
      m_MyTrans.localScale = GetPositionScale(info);
      m_CardStatus.UpdateView(info);
    }

    // ポジションにあって親を切り替え
    public void UpdateRoot(CardInfo info)
    {
      // Cards with UPGRADE_ROOT keep their current parent. Because SetParent is called with
      // worldPositionStays false, the local position, rotation and scale already computed for the
      // zone apply unchanged under the new parent.
      if(!info.IsState(CardInfo.STATE.UPGRADE_ROOT)) {
        // 手札は親を画面固定用の親に切り替える
        if(info.Position == CardInfo.POSITION.HAND) {
          m_MyTrans.SetParent(Field.Instance.m_HandRoot.transform,false);
        }
        else {
          m_MyTrans.SetParent(Field.Instance.m_PlayerRoot[(int)info.PlayerType].transform,false);
        }
      }

    }

    // ディレイの設定
    public void SetDelay(float delay)
    {
      // The delay applies only to the tweens that the next MOVE starts in UpdateBase, which then
      // resets it to 0.
      m_Delay = delay;
    }

    // トィーンの登録
    public void SetTween(LTDescr lt)
    {
      // Only attaches the per-frame callback. The caller keeps ownership of the tween.
      if (lt != null) {
        lt.setOnUpdate(TweenUpdate);
      }
    }

    // トィーンで移動
    public void SetMoveTween(Vector3 target, float time, float delay = 0f, bool is_complete = false, Action comp_func = null)
    {
      CardInfo info = GetCardInfo();

      // Moves in world space with easeOutExpo, and the delay is set only when it is positive.
      LTDescr lt = LeanTween.move(this.gameObject, target, time).setEase(LeanTweenType.easeOutExpo).setOnUpdate(TweenUpdate);
      if (delay > 0f) {
        lt.setDelay(delay);
      }
      // With a callback, the caller handles completion and IS_TRANS is not raised. Without one,
      // IS_TRANS is raised and MoveComplete gets the target converted into parent space, because
      // MoveComplete writes localPosition.
      if (is_complete) {
        if (comp_func != null) {
          lt.setOnComplete(comp_func);
        }
        else {
          info.SetState(CardInfo.STATE.IS_TRANS, true);
          lt.setOnComplete(MoveComplete).setOnCompleteParam(m_MyTrans.parent != null ? m_MyTrans.parent.InverseTransformPoint(target) : target);
        }
      }
    }

    // トィーンでローカル移動
    public void SetMoveTweenLocal(Vector3 target, float time, float delay, bool is_complete, Action comp_func)
    {
      CardInfo info = GetCardInfo();

      // The target is already local here, so MoveComplete receives it unchanged.
      LTDescr lt = LeanTween.moveLocal(this.gameObject, target, time).setEase(LeanTweenType.easeOutExpo).setOnUpdate(TweenUpdate);
      if (delay > 0f) {
        lt.setDelay(delay);
      }
      if (is_complete) {
        if (comp_func != null) {
          lt.setOnComplete(comp_func);
        }
        else {
          info.SetState(CardInfo.STATE.IS_TRANS, true);
          lt.setOnComplete(MoveComplete).setOnCompleteParam(target);
        }
      }
    }

    // トィーンで回転
    public void SetRotateTween(Vector3 rotate, float time, float delay = 0f, bool is_complete = false, Action comp_func = null)
    {
      CardInfo info = GetCardInfo();

      // IS_ROTATE is raised only when RotateComplete will be the one to clear it.
      LTDescr lt = LeanTween.rotateLocal(this.gameObject, rotate, time).setEase(LeanTweenType.easeOutExpo).setOnUpdate(TweenUpdate);
      if (delay > 0f) {
        lt.setDelay(delay);
      }
      if (is_complete) {
        if (comp_func != null) {
          lt.setOnComplete(comp_func);
        }
        else {
          info.SetState(CardInfo.STATE.IS_ROTATE, true);
          lt.setOnComplete(RotateComplete).setOnCompleteParam(rotate);
        }
      }
    }

    // トィーンでスケール変更
    public void SetScaleTween(Vector3 scale, float time, float delay = 0f, Action comp_func = null)
    {
      CardInfo info = GetCardInfo();

      // Scale tweens raise no state flag, so they never hold MOVE open.
      LTDescr lt = LeanTween.scale(this.gameObject, scale, time).setEase(LeanTweenType.easeOutExpo).setOnUpdate(TweenUpdate);
      if (delay > 0f) {
        lt.setDelay(delay);
      }
      if (comp_func != null) {
        lt.setOnComplete(comp_func);
      }
    }

    // カード情報を取得
    public virtual CardInfo GetCardInfo(bool before = false)
    {
      // The base class ignores before and returns the same info as GetEvertCardInfo.
      return m_CardInfo;
    }

    // 進化時にカードの情報を上書きしないカード情報を取得
    public virtual CardInfo GetEvertCardInfo()
    {
      return m_CardInfo;
    }

    // 進化状態か
    public virtual bool IsEvolution()
    {
      // The base card never evolves or cooperates, and the setters below do nothing.
      return false;
    }

    // 進化可能かどうか設定
    public virtual void SetEvolutionPossible(bool enable)
    {
    }

    // 進化状態の切り替え
    public virtual void ChangeEvolution()
    {
    }

    // 結束状態か
    public virtual bool IsCooperation()
    {
      return false;
    }

    // 結束可能かどうか設定
    public virtual void SetCooperationPossible(bool enalbe)
    {
    }

    // 結束状態の切り替え
    public virtual void ChangeCooperation(bool enable)
    {
    }


    // [ フィールド効果 ] ------------
    //
    // Upgradeエフェクト表示設定
    public void SetVisibleUpgradeEffect(bool enable)
    {
      // Only toggles an aura that already exists and never creates one. The activeSelf checks
      // avoid redundant SetActive calls.
      if (m_UpgradeEffect != null) {
        if (enable) {
          if (!m_UpgradeEffect.gameObject.activeSelf) {
            m_UpgradeEffect.gameObject.SetActive(true);
          }
        }
        else {
          if (m_UpgradeEffect.gameObject.activeSelf) {
            m_UpgradeEffect.gameObject.SetActive(false);
          }
        }
      }
    }

    public void SetUpgradeEffect(bool enable)
    {
      // The looping aura is created once and reused. Disabling stops it and drops the reference,
      // so the next enable creates a new one.
      if (enable) {
        if (m_UpgradeEffect == null) {
          m_UpgradeEffect = EffectManager.Instance.PlayLoop(EffectManager.EFFECT.AURA_UPGRADE, this.gameObject, 0f);
        }
      }
      else {
        if (m_UpgradeEffect != null) {
          m_UpgradeEffect.Stop();
          m_UpgradeEffect = null;
        }
      }
    }


    protected void StartBase()
    {
      // Caches the main camera's transform in m_CamTrans.
      Camera cam = CCameraControl.Instance.GetCamera("MainCamera");
      m_CamTrans = cam.transform;
    }

    protected void UpdateBase(CardInfo info)
    {
      // A card with no info yet is skipped entirely.
      if (info == null) return;
      // トランス更新処理
      if (!info.IsState(CardInfo.STATE.CONTROL) && info.IsState(CardInfo.STATE.MOVE) && !info.IsState(CardInfo.STATE.MOVE_START)) {
        // Setting MOVE_START makes this block start its tweens once per MOVE request. While
        // CONTROL is set, no tween starts.
        info.SetState(CardInfo.STATE.MOVE_START, true);

        Vector3 trans_pos = GetPositionPos(info);
        // A distance of zero means the card is already in place, so no move tween starts and
        // IS_TRANS is not raised here.
        float trans_distance = Vector3.Distance(trans_pos, m_MyTrans.localPosition);
        // 移動座標に指定してた座標違うければ
        if (trans_distance > 0) {
          info.SetState(CardInfo.STATE.IS_TRANS, true);

          // Any running move tween is cancelled first, so two tweens never drive the position at
          // once.
          if (m_TransLt != null) {
            m_TransLt.cancel();
          }
          m_TransLt = LeanTween.moveLocal(gameObject, trans_pos, 0.3f).setEase(LeanTweenType.easeOutExpo).setOnUpdate(TweenUpdate).setOnComplete(MoveComplete).setOnCompleteParam(trans_pos);
          if (m_Delay > 0f) {
            m_TransLt.setDelay(m_Delay);
          }

          // 選択状態でないなら
          if (m_SortingLayer != "SelectCard") {
            // Moving cards draw on the MoveCard layer unless they are selected. MoveComplete and
            // RotateComplete put them back on "Card".
            SetSortingLayer("MoveCard");
          }
        }
        
        // 回転確認
        Vector3 rotate = GetPositionRotate(info, trans_pos);
        // The target rotation is computed from trans_pos, the destination, so a hand card's tilt
        // matches its final slot and not its current position.
        if (rotate != m_MyTrans.localRotation.eulerAngles) {
          info.SetState(CardInfo.STATE.IS_ROTATE, true);

          if (m_RotateLt != null) {
            m_RotateLt.cancel();
          }
          m_RotateLt = LeanTween.rotateLocal(gameObject, rotate, 0.3f).setEase(LeanTweenType.easeOutExpo).setOnUpdate(TweenUpdate).setOnComplete(RotateComplete).setOnCompleteParam(rotate);
          if (m_Delay > 0f) {
            m_RotateLt.setDelay(m_Delay);
          }
        }
        
        // スケール確認
        Vector3 scale = GetPositionScale(info);
        if (scale != m_MyTrans.localScale) {
          // This scale tween has no completion callback, so the move is treated as finished
          // without waiting for it.
          LTDescr lt = LeanTween.scale(gameObject, scale, 0.3f).setEase(LeanTweenType.easeOutExpo).setOnUpdate(TweenUpdate);
          if (m_Delay > 0f) {
            lt.setDelay(m_Delay);
          }
        }
        
        // 何もしてないなら
        if (!info.IsState(CardInfo.STATE.IS_ROTATE) && !info.IsState(CardInfo.STATE.IS_TRANS)) {
          // If neither a move nor a rotation started, the MOVE request ends here and the plates
          // refresh at once.
          info.SetState(CardInfo.STATE.MOVE, false);
          info.SetState(CardInfo.STATE.MOVE_START, false);
          m_CardStatus.UpdateView(info);
        }
        
        // ディレイを0にしておく
        m_Delay = 0f;

        // アニメーション以外で移動したら親を切り替える
        UpdateRoot(info);
      }

      // Activeの確認
      CheckActive(info);

      // パラメータ更新時
      if (info.IsUpdateParam) {
        // Parameter changes reset the front alpha to 0.3 when dimmed and 0.5 otherwise. PRESSURE
        // dims only in HAND or CHARACTER, so a pressured card in ENERGY gets 0.5.
        if (info.IsState(CardInfo.STATE.DIM) || info.IsState(CardInfo.STATE.LIST_DIM) ||
            (info.IsState(CardInfo.STATE.PRESSURE) && (info.Position == CardInfo.POSITION.HAND || info.Position == CardInfo.POSITION.CHARACTER))) {
          m_FrontRenderer.material.color = new Color(1, 1, 1, 0.3f);
        }
        else {
          m_FrontRenderer.material.color = new Color(1, 1, 1, 0.5f);
        }
      }

      // アップグレード状態っぽかったら光を出す
      if (info.IsUpgrade && info.UpgradeBaseCard != null) {
        // The aura is hidden while the card moves or is controlled. Otherwise it is shown, and it
        // exists only while the card is in CHARACTER.
        if (info.IsState(CardInfo.STATE.MOVE) || info.IsState(CardInfo.STATE.CONTROL)) {
          SetVisibleUpgradeEffect(false);
        }
        else {
          SetVisibleUpgradeEffect(true);
          SetUpgradeEffect(info.Position == CardInfo.POSITION.CHARACTER);
        }
      }
      // ユニオン状態っぽかったら光を出す
      else if (info.IsState(CardInfo.STATE.UNION)) {
        if (info.IsState(CardInfo.STATE.MOVE) || info.IsState(CardInfo.STATE.CONTROL)) {
          SetVisibleUpgradeEffect(false);
        }
        else {
          SetVisibleUpgradeEffect(true);
          SetUpgradeEffect(info.Position == CardInfo.POSITION.CHARACTER);
        }
      }
      else {
        // Cards that are neither upgraded nor in union lose the aura.
        SetUpgradeEffect(false);
      }
      // Runs last because CardStatus.Update clears IsUpdateParam, which the dim check above also
      // reads.
      m_CardStatus.Update(info);
    }

    // カードの情報から座標を計算
    public Vector3 GetPositionPos(CardInfo info)
    {
      // Returns the local position for the card's zone, and attacking overrides every zone.
      // Per-index offsets in y and z keep stacked cards apart.
      Defines.PLAYER player_type = info.PlayerType;
      CardInfo.POSITION position = info.Position;
      float pos_index = info.PosIndex;
      float pos_num = info.PosNum;
      bool is_select = info.IsState(CardInfo.STATE.SELECT);
      bool is_attack = info.IsState(CardInfo.STATE.ATTACK);

      // 攻撃中だったら
      if (is_attack) {
        if (player_type == Defines.PLAYER.SELF) {
          return new Vector3(-245f, -55.0f, -210f);
        }
        else {
          return new Vector3(215f, 100f, -155f);
        }
      }

      switch(position){
      case CardInfo.POSITION.DECK:
        if(player_type == Defines.PLAYER.SELF){
          // Each deck index lowers y by 0.5 and pushes z by 1. Index 10 gives (411, -64, 20).
          return new Vector3(411f, -59.0f - pos_index * 0.5f, 10f + pos_index * 1.0f);
        }
        else{
          return new Vector3(-485f, 176.5f - pos_index * 0.5f, 183f + pos_index * 1.0f);
        }
      case CardInfo.POSITION.HAND:
        // The x and y come from the hand arc. A selected own card rises by SELECT_OFFSET_Y and
        // moves to z -380. Each index shifts z by -0.5 so cards separate in depth.
        Vector3 hand_offset = GetHandCardOffset(player_type, pos_index, pos_num);
        if (player_type == Defines.PLAYER.SELF) {
          if (is_select) {
            return new Vector3(hand_offset.x, hand_offset.y + SELECT_OFFSET_Y, -380f + (-pos_index * 0.5f));
          }
          else {
            return new Vector3(hand_offset.x, hand_offset.y, -350f + (-pos_index * 0.5f));
          }
        }
        else {
          return new Vector3(hand_offset.x, hand_offset.y, -140f + (-pos_index * 0.5f));
        }
      case CardInfo.POSITION.CHARACTER:
        // Up to four cards are spaced 145 apart. For more, the gap shrinks by 4/n: 6 cards give
        // 145*4/6 ≈ 96.7.
        float max_index = Math.Min(4, pos_num);
        float add2 = 145f * Math.Min(1f, (float)max_index / pos_num);
        if (player_type == Defines.PLAYER.SELF) {
          return new Vector3(-174f + pos_index * add2, -45f, 64f + pos_index * 2.0f);
        }
        else {
          return new Vector3(107f + pos_index * (-add2), 138f, 172f + pos_index * 2.0f);
        }
      case CardInfo.POSITION.UPGRADE:
        if(player_type == Defines.PLAYER.SELF){
          return new Vector3(-10f, -3f, 2.0f);
        }
        else{
          return new Vector3(10f, 3f, 2.0f);
        }
      case CardInfo.POSITION.HERO:
        if(player_type == Defines.PLAYER.SELF){
          return new Vector3(-351f, -45f, SELECT_OFFSET_Y);
        }
        else{
          return new Vector3(284f, 138f, 178f);
        }
      case CardInfo.POSITION.ENERGY:
        if(player_type == Defines.PLAYER.SELF){
          return new Vector3(-675f,-580.0f,pos_index*0.01f);
        }
        else{
          return new Vector3(675f,580.0f,pos_index*0.01f);
        }
      case CardInfo.POSITION.LIFE:
        if(player_type == Defines.PLAYER.SELF){
          return new Vector3(-930.0f,-580.0f,pos_index);
        }
        else{
          return new Vector3(930f,580.0f,pos_index);
        }
      case CardInfo.POSITION.BULLET:
      case CardInfo.POSITION.BULLET_SET:
        float bullet_max_index = Math.Min(4, pos_num);
        // Up to four bullets are spaced 182.5 apart. Five give (167.5-0)*4/5 = 134, and six give
        // 165.5*4/6 ≈ 110.3.
        float bullet_add = (pos_num > 4f) ? (167.5f - ((pos_num - 5f) * 2f)) * Math.Min(1f, (float)bullet_max_index / pos_num) : 182.5f;
        if(player_type == Defines.PLAYER.SELF){
          Vector3 start = new Vector3(-27.5f, -202f, -28f);
          // The row's start moves left by 91.25 per extra card but stops at -310. Three cards
          // start at -210, and five would reach -392.5, so they start at -310.
          float add3 = (pos_num > 1f) ? Math.Max(-310f, (start.x) - ((pos_num - 1f) * 91.25f)) : start.x;
          // 今のところ左スタートにしている
          return new Vector3(add3 + pos_index * bullet_add, start.y, start.z - pos_index * 0.8f);
        }
        else {
          Vector3 start = new Vector3(-27.5f, 297f, 271f);
          // The enemy row mirrors the player's: its start moves right up to 252 and cards step
          // leftward.
          float add3 = (pos_num > 1f) ? Math.Min(252f, start.x + ((pos_num - 1f) * 91.25f)) : start.x;
          // 今のところ左スタートにしている
          return new Vector3(add3 + -(pos_index * bullet_add), start.y, start.z + -(pos_index * 0.8f));
        }
      case CardInfo.POSITION.DROP:
        if (player_type == Defines.PLAYER.SELF) {
          return new Vector3(419f, -186f + pos_index * 0.5f, -2.5f - pos_index * 1.0f);
        }
        else {
          return new Vector3(-478f, 289f + pos_index * 0.5f, 258f - pos_index * 1.0f);
        }
      case CardInfo.POSITION.NONE:
      case CardInfo.POSITION.EXTRA:
        if (player_type == Defines.PLAYER.SELF) {
          // The m_IsPlayerRootChange flag shifts these cards' y for both players and leaves x and
          // z alone.
          if (Field.Instance.m_IsPlayerRootChange) {
            return new Vector3(-40f, 75f, -250f);
          }
          else {
            return new Vector3(-40f, 0f, -250f);
          }
        }
        else {
          if (Field.Instance.m_IsPlayerRootChange) {
            return new Vector3(-40f, -120f, -250f);
          }
          else {
            return new Vector3(-40f, 0f, -250f);
          }
        }
      default:
      // Zones not listed above sit at the parent's origin.
      return Vector3.zero;
      }
    }

    // ポジションから回転の計算
    public virtual Vector3 GetPositionRotate(CardInfo info)
    {
      // With no target position given, the target is worked out from the card info, so the hand
      // tilt follows the card's place on the arc.
      return GetPositionRotate(info, GetPositionPos(info));
    }
    /// <summary>
    /// trans is the position the hand tilt is read from. UpdateBase passes the tween destination.
    /// Attacking overrides every zone, and REST adds 90 to z everywhere except UPGRADE.
    /// </summary>
    public virtual Vector3 GetPositionRotate(CardInfo info, Vector3 trans)
    {
      Defines.PLAYER player_type = info.PlayerType;
      CardInfo.POSITION position = info.Position;
      float pos_index = info.PosIndex;
      float pos_num = info.PosNum;
      bool is_attack = info.IsState(CardInfo.STATE.ATTACK);
      bool is_select = info.IsState(CardInfo.STATE.SELECT);
      bool is_rest = info.IsState(CardInfo.STATE.REST);

      Vector3 ret_rotate = Vector3.zero;

      if (is_attack) {
        if (player_type == Defines.PLAYER.SELF) {
          return new Vector3(30f, 0f, 0f);
        }
        else {
          return new Vector3(30f, 0f, 180f);
        }
      }

      switch(position){
      case CardInfo.POSITION.HAND:
        if (is_select) {
          // The selection raise is removed first, so a selected card keeps the tilt it had before
          // it was lifted.
          trans.y -= SELECT_OFFSET_Y;
        }
        if(player_type == Defines.PLAYER.SELF){
          if (pos_num > 0) {
            // For fewer than 30 cards this equals max(n, 5): 3 cards give 5 and 8 cards give 8.
            // From 30 on it stays 30. A single card gets no tilt.
            float add = Math.Max(30f - Math.Max(30f - pos_num, 0f), 5f);
            if (pos_num == 1) {
              add = 0f;
            }
            // The arc's ends sit at y -200, giving a factor of 1, and its middle at y -185, giving
            // 0. Cards right of x 112.5, the arc's centre, tilt the other way. With 8 cards, an
            // end card tilts by 8 degrees.
            float add_rev = (1f - ((trans.y + 200f) / 15f)) * add;
            if (trans.x > 112.5f) {
              add_rev *= -1f;
            }
            ret_rotate += new Vector3(0, 0, add_rev);
          }
        }
        else{
          ret_rotate += new Vector3(0, 180, 180);
          if (pos_num > 0) {
            float add = Math.Max(30f - Math.Max(30f - pos_num, 0f), 5f);
            if (pos_num == 1) {
              add = 0f;
            }
            // The enemy arc's ends are at y 260, giving a factor of 1, and its middle at 245,
            // giving 0. The pivot is x -90.
            float add_rev = (1f + ((trans.y - 260f) / 15f)) * add;
            if (trans.x > -90f) {
              add_rev *= -1f;
            }
            ret_rotate += new Vector3(0, 0, add_rev);
          }
        }
      break;
      case CardInfo.POSITION.DECK:
      case CardInfo.POSITION.LIFE:
        // Deck and life cards get a y of 180 and an x of -30 on both sides. The enemy's version
        // also sets z to 180.
        ret_rotate += (player_type == Defines.PLAYER.SELF) ? new Vector3(-30, 180, 0) : new Vector3(-30, 180, 180);
      break;
      case CardInfo.POSITION.BULLET:
      case CardInfo.POSITION.BULLET_SET:
        ret_rotate += (player_type == Defines.PLAYER.SELF) ? new Vector3(30, 0, 270) : new Vector3(30, 0, 90);
      break;
      case CardInfo.POSITION.UPGRADE:
        ret_rotate = Vector3.zero;
      break;
      case CardInfo.POSITION.CHARACTER:
      case CardInfo.POSITION.HERO:
      case CardInfo.POSITION.DROP:
        ret_rotate += (player_type == Defines.PLAYER.SELF) ? new Vector3(30,0,0) : new Vector3(30,0,180);
      break;
      case CardInfo.POSITION.NONE:
      case CardInfo.POSITION.EXTRA:
        ret_rotate += (player_type == Defines.PLAYER.SELF) ? new Vector3(0,0,0) : new Vector3(0,0,180);
      break;
      }
      // レストだったら
      if(is_rest && (position != CardInfo.POSITION.UPGRADE)){
        // Resting turns the card 90 degrees in its own plane, on top of the zone rotation.
        ret_rotate += new Vector3(0, 0, 90);
      }
      return ret_rotate;
    }

    // ポジションからスケールを計算
    public Vector3 GetPositionScale(CardInfo info)
    {
      // Attacking cards use full size. Zones not listed fall back to 0.35.
      Defines.PLAYER player_type = info.PlayerType;
      CardInfo.POSITION position = info.Position;
      bool is_attack = info.IsState(CardInfo.STATE.ATTACK);

      // 攻撃中だったら
      if (is_attack) {
        return new Vector3(1, 1, 1);
      }
      
      switch(position){
      case CardInfo.POSITION.DECK:
        return new Vector3(0.6f,0.6f,0.6f);
      case CardInfo.POSITION.HAND:
        return new Vector3(0.6f,0.6f,0.6f);
      case CardInfo.POSITION.CHARACTER:
        return (player_type == Defines.PLAYER.SELF) ? new Vector3(0.95f,0.95f,1.0f) : new Vector3(0.95f,0.95f,1.0f);
      case CardInfo.POSITION.UPGRADE:
        return new Vector3(1,1,1);
      case CardInfo.POSITION.HERO:
        return (player_type == Defines.PLAYER.SELF) ? new Vector3(0.95f,0.95f,1.0f) : new Vector3(0.95f,0.95f,1.0f);
      case CardInfo.POSITION.ENERGY:
        return new Vector3(1,1,1);
      case CardInfo.POSITION.LIFE:
        return new Vector3(1,1,1);
      case CardInfo.POSITION.BULLET:
      case CardInfo.POSITION.BULLET_SET:
        return new Vector3(0.9f,0.9f,1.0f);
      case CardInfo.POSITION.DROP:
        return new Vector3(0.6F, 0.6F, 1.0F);
      case CardInfo.POSITION.NONE:
      case CardInfo.POSITION.EXTRA:
        return new Vector3(1, 1, 1);
      default:
        return new Vector3(0.35f,0.35f,1.0f);
      }
    }

    // 場に出た時の向きを取得
    public Vector3 GetCardEffectRot()
    {
      // Chooses between the two fixed field-effect rotations by the REST state.
      CardInfo info = GetCardInfo();
      bool is_rest = info.IsState(CardInfo.STATE.REST);
      if (is_rest) {
        return FieldEffectRestRot;
      }
      else {
        return FieldEffectRot;
      }
    }

    // トィーンの各フレームの処理
    protected void TweenUpdate(float param)
    {
    }
    
    // 移動したときの処理
    protected void MoveComplete(object target)
    {
      // The rounding error of the tween is removed by snapping to the exact target. Whichever of
      // move and rotate finishes second clears MOVE, refreshes the plates and returns the sorting
      // layer to "Card".
      CardInfo info = GetCardInfo();
      info.SetState(CardInfo.STATE.IS_TRANS, false);
      m_TransLt = null;
      m_MyTrans.localPosition = (Vector3)target;
      if (!info.IsState(CardInfo.STATE.IS_ROTATE)) {
        info.SetState(CardInfo.STATE.MOVE, false);
        info.SetState(CardInfo.STATE.MOVE_START, false);
        m_CardStatus.UpdateView(GetCardInfo());
        // ソートレイヤー設定
        SetSortingLayer("Card");
      }
    }
    
    // 回転したときの処理
    protected void RotateComplete(object rotate)
    {
      // Mirrors MoveComplete: MOVE is finished here only if the position tween is already done.
      CardInfo info = GetCardInfo();
      info.SetState(CardInfo.STATE.IS_ROTATE, false);
      m_RotateLt = null;
      m_MyTrans.localRotation = Quaternion.Euler((Vector3)rotate);
      if (!info.IsState(CardInfo.STATE.IS_TRANS)) {
        info.SetState(CardInfo.STATE.MOVE, false);
        info.SetState(CardInfo.STATE.MOVE_START, false);
        m_CardStatus.UpdateView(GetCardInfo());
        // ソートレイヤー設定
        SetSortingLayer("Card");
      }
    }

    //
    // 標準的な関数群
    //
    private void Awake()
    {
      // Renderer references must be cached before Start or SetCard use them.
      Cache();
    }

    private void Cache()
    {
      // Only missing references are filled, so calling this from both Awake and OnValidate changes
      // nothing once they are set.
      if (m_MyTrans == null) {
        m_MyTrans = this.transform;
      }
      if (m_FrontRenderer == null) {
        m_FrontRenderer = m_Front.GetComponent<Renderer>();
      }
      if (m_BackRenderer == null) {
        m_BackRenderer = m_Back.GetComponent<Renderer>();
      }
    }

    void Start()
    {
      StartBase();
    }

    void Update()
    {
      // UpdateBase returns early on a null info, but the checks below read m_CardInfo directly, so
      // SetCard must have run.
      UpdateBase(m_CardInfo);

      // Selected cards pulse both faces at 0.5 plus the shared offset and show the select plate.
      // The number appears only for a SelectNumber above 0.
      if (m_CardInfo.IsState(CardInfo.STATE.SELECT)) {
        m_FrontRenderer.material.color = new Color(1, 1, 1, 0.5f + Card.m_SelectColor);
        m_BackRenderer.material.color = new Color(1, 1, 1, 0.5f + Card.m_SelectColor);
        m_SelectPlate.SetActive(true);
        SetSelectPlateRotate(m_CardInfo);
        if (m_CardInfo.SelectNumber > 0) {
          m_SelectNumber.SetRenderEnable(true, false);
          m_SelectNumber.SetText(m_CardInfo.SelectNumber.ToString()); 
        }
      }
      else if (m_CardInfo.IsState(CardInfo.STATE.TU_TARGET)) {
        // Targets pulse like selected cards but show no plate or number.
        m_FrontRenderer.material.color = new Color(1, 1, 1, 0.5f + Card.m_SelectColor);
        m_BackRenderer.material.color = new Color(1, 1, 1, 0.5f + Card.m_SelectColor);
        m_SelectNumber.SetRenderEnable(false, false);
        m_SelectPlate.SetActive(false);
      }
      else {
        m_SelectNumber.SetRenderEnable(false, false);
        m_SelectPlate.SetActive(false);

        // Alpha above 0.5 left over from a pulse fades back over 0.2 seconds. The isTweening check
        // stops the fade from restarting every frame. Dimmed fronts snap to 0.3 instead.
        if (m_FrontRenderer.material.color.a > 0.5f && !LeanTween.isTweening(m_Front.gameObject)) {
          if (m_CardInfo.IsState(CardInfo.STATE.DIM) || m_CardInfo.IsState(CardInfo.STATE.LIST_DIM)) {
            m_FrontRenderer.material.color = new Color(1, 1, 1, 0.3f);
          }
          else {
            LeanTween.alpha(m_Front.gameObject, 0.5f, 0.2f).setEase(LeanTweenType.linear);
          }
        }
        if (m_BackRenderer.material.color.a > 0.5f && !LeanTween.isTweening(m_Back.gameObject)) {
          LeanTween.alpha(m_Back.gameObject, 0.5f, 0.2f).setEase(LeanTweenType.linear);
        }
      }
    }

    // 選択色確認
    public static void SelectUpdate()
    {
      // At 0.13 per second, the offset climbs from 0 to 0.08 in about 0.62 seconds and falls back
      // in the same time. Each extra call within a frame advances it again.
      if (m_SelectFlush) {
        Battle.Card.m_SelectColor += 0.13f * Time.deltaTime;
        if (Battle.Card.m_SelectColor >= 0.08f) {
          Battle.Card.m_SelectColor = 0.08f;
          m_SelectFlush = false;
        }
      }
      else {
        Battle.Card.m_SelectColor -= 0.13f * Time.deltaTime;
        if (Battle.Card.m_SelectColor <= 0f) {
          Battle.Card.m_SelectColor = 0f;
          m_SelectFlush = true;
        }
      }
    }

    // 選択カード用のプレートが何か傾いてる時があるのでそれの補正
    protected void SetSelectPlateRotate(CardInfo info)
    {
      // The select plate is flipped for enemy cards in HERO or CHARACTER and reset to 0 everywhere
      // else.
      Quaternion rotate = m_SelectPlate.transform.localRotation;
      if ((info.PlayerType == Defines.PLAYER.ENEMY_1) && (
          (info.Position == CardInfo.POSITION.HERO) ||
          (info.Position == CardInfo.POSITION.CHARACTER)
         )) {
        rotate.z = 180;
      }
      else {
        rotate.z = 0;
      }
      m_SelectPlate.transform.localRotation = rotate;
    }

    // 手札の横の位置を計算（トランプ風に整理するので専用の計算をおく）
    private Vector3 GetHandCardOffset(Defines.PLAYER player_type, float index, float num)
    {
      // Evaluates a cubic Bezier whose two middle points coincide. With fewer than 6 cards, both
      // ends move inward by (6-n)*40, or by 42 for the enemy. For example, 3 own cards span x from
      // 45 to 180 around the centre at 112.5.
      Vector3 ret_vec = Vector3.zero;

      // 手札が存在したら
      if (num > 0) {
        Vector3 point0 = Vector3.zero;
        Vector3 point1 = Vector3.zero;
        Vector3 point2 = Vector3.zero;
        Vector3 point3 = Vector3.zero;

        // 自プレイヤーであれば
        if (player_type == Defines.PLAYER.SELF) {
          float add = (num < 6) ? (6 - num) * 40f : 0;
          point0 = new Vector3(-75f + add, -200f, 0);
          point1 = new Vector3(112.5f, -180f, 0);
          point2 = new Vector3(112.5f, -180f, 0);
          point3 = new Vector3(300f - add, -200f, 0);
        }
        else {
          float add = (num < 6) ? (6 - num) * 42f : 0;
          point0 = new Vector3(-280f + add, 260f, 0);
          point1 = new Vector3(-90f, 240f, 0);
          point2 = new Vector3(-90f, 240f, 0);
          point3 = new Vector3(100f - add, 260f, 0);
        }

        LTBezierPath path = new LTBezierPath( new Vector3[] {point0, point1, point2, point3} );
        // The parameter runs from 0 at the first card to 1 at the last. A single card sits at the
        // middle of the arc.
        ret_vec = path.point(num > 1 ? index / (num - 1) : 0.5f);
      }
      return ret_vec;
    }

    // カードのオブジェクト状態の更新
    protected virtual void CheckActive(CardInfo info)
    {
      // Deck cards hide their front unless they are moving or controlled. HAND shows only the face
      // that fits the owner, but shows both while moving, except that HAND_WAIT hides the back.
      // Other zones show the front only, and add the back while moving, controlled or under
      // BTL_EFFECT.
      switch (info.Position) {
      case CardInfo.POSITION.DECK:
        if (info.IsState(CardInfo.STATE.MOVE) || info.IsState(CardInfo.STATE.CONTROL)) {
          m_Front.SetActive(true);
          m_Back.SetActive(true);
        } else {
          m_Front.SetActive(false);
        }
      break;
      case CardInfo.POSITION.HAND:
        if (info.PlayerType == Defines.PLAYER.SELF) {
          m_Front.SetActive(true);
          m_Back.SetActive(false);
        } else {
          m_Front.SetActive(false);
          m_Back.SetActive(true);
        }
        if (info.IsState(CardInfo.STATE.MOVE) || info.IsState(CardInfo.STATE.CONTROL)) {
          m_Front.SetActive(true);
          // 相手の場合、カードを出す演出中だけ裏面を表示する
          if (info.IsState(CardInfo.STATE.HAND_WAIT)) {
            m_Back.SetActive(false);
          } else {
            m_Back.SetActive(true);
          }
        }
      break;
      default:
        if (info.IsState(CardInfo.STATE.HIDE)) {
          m_Front.SetActive(false);
          m_Back.SetActive(false);
          // HIDE also turns off the status plates, not just the faces.
          m_CardStatus.SetRenderEnable(false);
        } else {
          m_Front.SetActive(true);
          m_Back.SetActive(false);
          if (info.IsState(CardInfo.STATE.MOVE) || info.IsState(CardInfo.STATE.CONTROL) || info.IsState(CardInfo.STATE.BTL_EFFECT)) {
            m_Front.SetActive(true);
            m_Back.SetActive(true);
          }
        }
      break;
      }
    }
  }
}
