using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>1枚トラッシュ処理のクラス</summary>
	public class EnergyToDrop : SelectCardToDrop
	{
		/// <summary>
		/// Each of these small classes only fixes the source zone passed to its base. Selection,
		/// confirmation and the move to the destination all come from the base class named after
		/// the colon.
		/// </summary>
		public EnergyToDrop() : base(CardInfo.POSITION.ENERGY) {}
	}

	/// <summary>1枚ハンド処理のクラス</summary>
	public class EnergyToHand : SelectCardToHand
	{
		public EnergyToHand() : base(CardInfo.POSITION.ENERGY) {}
	}

	/// <summary>1枚ハンド処理のクラス</summary>
	public class LifeToHand : SelectCardToHand
	{
		public LifeToHand() : base(CardInfo.POSITION.LIFE) {}
	}

	/// <summary>1枚キャラクター処理のクラス</summary>
	public class EnergyToBattle : SelectCardToBattlePlace
	{
		public EnergyToBattle() : base(CardInfo.POSITION.ENERGY) {}
	}

	/// <summary>1枚デッキ処理のクラス</summary>
	public class EnergyToDeck : SelectCardToDeck
	{
		public EnergyToDeck() : base(CardInfo.POSITION.ENERGY) {}
	}

	/// <summary>1枚リチャージ処理のクラス</summary>
	public class BulletToEnergy : SelectCardToEnergy
	{
		public BulletToEnergy() : base(CardInfo.POSITION.BULLET) {}
	}

	/// <summary>1枚トラッシュ処理のクラス</summary>
	public class BulletToDrop : SelectCardToDrop
	{
		public BulletToDrop() : base(CardInfo.POSITION.BULLET) {}
	}

	/// <summary>1枚ハンド処理のクラス</summary>
	public class DropToHand : SelectCardToHand
	{
		public DropToHand() : base(CardInfo.POSITION.DROP) {}
	}

	/// <summary>1枚デッキ処理のクラス</summary>
	public class DropToDeck : SelectCardToDeck
	{
		public DropToDeck() : base(CardInfo.POSITION.DROP) {}
	}

	/// <summary>1枚リチャージ処理のクラス</summary>
	public class DropToEnergy : SelectCardToEnergy
	{
		public DropToEnergy() : base(CardInfo.POSITION.DROP) {}
	}

	/// <summary>1枚キャラクター処理のクラス</summary>
	public class DropToBattle : SelectCardToBattlePlace
	{
		public DropToBattle() : base(CardInfo.POSITION.DROP) {}
	}

	/// <summary>1枚ハンド処理のクラス</summary>
	public class DeckToHand : SelectCardToHand
	{
		public DeckToHand() : base(CardInfo.POSITION.DECK) {}
	}

	/// <summary>1枚リチャージ処理のクラス</summary>
	public class DeckToEnergy : SelectCardToEnergy
	{
		public DeckToEnergy() : base(CardInfo.POSITION.DECK) {}
	}

	/// <summary>1枚トラッシュ処理のクラス</summary>
	public class DeckToDrop : SelectCardToDrop
	{
		public DeckToDrop() : base(CardInfo.POSITION.DECK) {}
	}

	/// <summary>1枚キャラクター処理のクラス</summary>
	public class DeckToBattle : SelectCardToBattlePlace
	{
		public DeckToBattle() : base(CardInfo.POSITION.DECK) {}
	}

	/// <summary>1枚デッキ処理のクラス</summary>
	public class DeckToDeck : SelectCardToDeck
	{
		public DeckToDeck() : base(CardInfo.POSITION.DECK) {}
	}

	/// <summary>1枚エネルギー支払いキャラクター処理のクラス</summary>
	public class DropEnergyPayToBattle : SelectCardEnergyPayToBattle
	{
		public DropEnergyPayToBattle() : base(CardInfo.POSITION.DROP) {}
	}

	/// <summary>1枚リチャージ処理のクラス</summary>
	public class ChargeHandToEnergy : SelectCardToEnergy
	{
		public ChargeHandToEnergy() : base(CardInfo.POSITION.HAND) {}
	}

	/// <summary>バトルエリアから休息させるクラス</summary>
	public class BulletToRest : DefaultSelectCardListFlow
	{
		/// <summary>
		/// Private step sequence for resting cards. UpdateFlow switches on this value instead of
		/// the base STATE, so TypeClear must reset it before each use.
		/// </summary>
		private enum OWN_STATE
		{
			SELECT_UPDATE,
			TO_REST,
			REST_MOVE,
		}
		private OWN_STATE	m_OwnState;
		private int			m_RestCnt;

		public BulletToRest() : base(CardInfo.POSITION.BULLET) {}

		public void TypeClear()
		{
			BaseTypeClear();
			m_OwnState = OWN_STATE.SELECT_UPDATE;
		}

		/// <summary>
		/// The players are passed to BaseStartFlow in swapped order, so the list is drawn from
		/// target_player's zone. The chess clock still counts for player.
		/// </summary>
		public void StartFlow(bool is_play, Player player, Player target_player)
		{
			m_CountStartPlayer = player.HeroCard.PlayerType;
			m_ConfirmText = StringTable.Instance.GetText("Battle_Confirm_Select_Rest");
			BaseStartFlow(is_play, target_player, player);
		}

		/// <summary>
		/// Returns true only after the selected cards have been rested and every one of them has
		/// finished its MOVE state. Each earlier call returns false.
		/// </summary>
		public bool UpdateFlow(PhaseBase phase, StateInfo state_info, CardInfo info)
		{
			bool ret = false;

			switch(m_OwnState) {
			case OWN_STATE.SELECT_UPDATE:
				if( SelectListFlow(phase, state_info, info, false) ) {
					m_OwnState = OWN_STATE.TO_REST;
				}
				break;
			// Runs in one frame and staggers each card by 0.6 seconds. With three cards, the
			// effect and sound start at 0, 0.6 and 1.2 seconds, and the card delays are 0.5, 1.1
			// and 1.7.
			case OWN_STATE.TO_REST:
				float total_delay = 0;
				for (int i=0; i<m_SelectNum; i++)
				{
					Card card = m_SelectCard[i];
					card.Info.SetState(CardInfo.STATE.REST, true);
					card.Info.SetState(CardInfo.STATE.MOVE, true);
					EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_BREAK, m_SelectCard[i].gameObject.transform.position, m_SelectCard[i].GetCardEffectRot(), 1.0f, LayerMask.NameToLayer("BattleTop"), total_delay);
					DSM.PlayDelayed("SE", "22_skill_attack", total_delay);
					card.SetDelay(0.5f + total_delay);
					card.SetLayer(LayerMask.NameToLayer("BattleTop"));
					total_delay += 0.6f;
				}
				m_OwnState = OWN_STATE.REST_MOVE;
				break;
			// Polls every frame until no selected card still carries the MOVE flag. Only then are
			// the layers set back to Default, so cards stay drawn on BattleTop while they animate.
			case OWN_STATE.REST_MOVE:
				bool is_move = false;
				for( int i=0; i<m_SelectNum; i++ )
				{	if( m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE) )
					{	is_move = true;
					}
				}
				if( is_move == false ) {
					for( int i=0; i<m_SelectNum; i++ )
					{	m_SelectCard[i].SetLayer(LayerMask.NameToLayer("Default"));
					}
					ret = true;
				}
				break;
			}

			return ret;
		}
	}

	/// <summary>1枚カード取得処理のクラス</summary>
	public abstract class DefaultSelectCardListFlow : SkillFlowBase
	{

		/// <summary>
		/// Selection sub-steps. When played locally the order is IN, SELECT, OUT_WAIT, OUT;
		/// otherwise it is CONNECT_WAIT, then OUT. OUT_WAIT and NONE have no case, so the flow
		/// idles in OUT_WAIT until the selection list's Out callback sets OUT.
		/// </summary>
		protected enum DEF_STATE
		{
			NONE,
			IN,
			SELECT,
			OUT_WAIT,
			CONNECT_WAIT,
			OUT,
		}

		/// <summary>
		/// Top-level step read by the subclasses' UpdateFlow. ConfirmFlow also moves it to
		/// ADD_LIST_UPDATE when the player confirms.
		/// </summary>
		protected enum STATE
		{
			SELECT_UPDATE,
			ADD_LIST_UPDATE,
			CONFIRM_FLOW,
		}
		/// <summary>
		/// FADE and CONFIRM run once each. CONFIRM_WAIT has no case and waits until a
		/// confirm-button callback sets CLOSE.
		/// </summary>
		private enum CONFIRM_STATE
		{
			NONE,
			FADE,
			CONFIRM,
			CONFIRM_WAIT,
			CLOSE,
		}

		protected DEF_STATE m_DefState;
		protected STATE		m_State;
		private CONFIRM_STATE m_ConfirmState;
		protected Player	m_CurrentPlayer;
		protected Defines.PLAYER m_PlayerType;
		/// <summary>
		/// Side whose chess clock is started while the player is choosing. StartFlow takes it from
		/// the first player argument, even when BaseStartFlow receives the players in swapped
		/// order.
		/// </summary>
		protected Defines.PLAYER m_CountStartPlayer;
		protected Player	m_TargetPlayer;
		protected bool		m_IsPlay;
		protected string	m_ConfirmText;
		protected string	m_ConfirmSkillText;
		protected bool		m_IsConfirm;
		/// <summary>
		/// Set by the confirm buttons: true for the blue button, false for the red one. ConfirmFlow
		/// reads it in CLOSE to decide whether to continue.
		/// </summary>
		public bool			m_IsSelectConfirm;
		protected CardInfo.POSITION	m_TargetPosition;
		protected CardInfo.POSITION	m_ToPostion;
		
		/// <summary>
		/// Count of selected cards. When the flow is not played locally, the caller must set it and
		/// fill m_SelectIndex through AddSelectIndex before CONNECT_WAIT runs. When played locally,
		/// the Out callback sets it.
		/// </summary>
		public int			m_SelectNum;
		public List<int>	m_SelectIndex = new List<int>();
		/// <summary>
		/// BaseTypeClear resets this to true. Each subclass copies it to its helper when selection
		/// finishes, so any change must be made before then.
		/// </summary>
		public bool			m_IsShuffle;
		protected List<Card> m_SelectCardList = new List<Card>();

		public PhaseBase.SelectCardListFlow SelectCardListFlow
		{
			get { return Field.Instance.m_SelectCardListFlow; }
		}

		public DefaultSelectCardListFlow(CardInfo.POSITION target_pos)
		{
			m_TargetPosition = target_pos;
		}

		/// <summary>
		/// Must run before each reuse. SelectOut and CONNECT_WAIT only append to the index and card
		/// lists, so stale entries would otherwise remain and shift positions.
		/// </summary>
		protected void BaseTypeClear()
		{
			m_SelectNum = 0;
			m_SelectIndex.Clear();
			m_SelectCardList.Clear();
			m_IsSelectConfirm = false;
			m_IsShuffle = true;
			Field.Instance.m_SelectCardListFlow.TypeClear();
		}

		/// <summary>
		/// Returns the live list, not a copy, so Add calls through this property fill
		/// m_SelectCardList.
		/// </summary>
		public List<Card>	m_SelectCard {get{ return m_SelectCardList; }}

		public void AddSelectIndex(int index)
		{
			m_SelectIndex.Add(index);
		}

		/// <summary>
		/// Chooses the list by m_TargetPosition, taken from m_CurrentPlayer. Any position not
		/// listed logs an error and returns null.
		/// </summary>
		private List<CardInfo> GetTargetList(CardInfo.POSITION pos)
		{
			switch(m_TargetPosition) {
			case CardInfo.POSITION.DECK:		return m_CurrentPlayer.Deck.GetCard(CardInfo.POSITION.DECK);
			case CardInfo.POSITION.ENERGY:		return m_CurrentPlayer.EnergyCard;
			case CardInfo.POSITION.DROP:		return m_CurrentPlayer.DropCard;
			case CardInfo.POSITION.BULLET:		return m_CurrentPlayer.BulletCard;
			case CardInfo.POSITION.HAND:		return m_CurrentPlayer.HandCard;
			case CardInfo.POSITION.LIFE:		return m_CurrentPlayer.LifeCard;
			}
			
			Debug.LogError("Not Support Position !!");
			return null;
		}

		protected virtual bool AddSelectCardFlow()
		{
			return false;
		}

		/// <summary>
		/// Does not clear the selection lists or counts; TypeClear does that. Only a locally played
		/// flow shows the selection UI. Otherwise it starts in CONNECT_WAIT and uses the indices
		/// already stored.
		/// </summary>
		protected void BaseStartFlow(bool is_play, Player current_player, Player target_player)
		{
			m_CurrentPlayer	= current_player;
			m_PlayerType	= m_CurrentPlayer.HeroCard.PlayerType;
			m_TargetPlayer	= target_player;
			m_IsPlay		= is_play;
			m_DefState		= (m_IsPlay ? DEF_STATE.IN : DEF_STATE.CONNECT_WAIT);
			m_State			= STATE.SELECT_UPDATE;
			m_ConfirmState	= CONFIRM_STATE.FADE;
		}

		/// <summary>
		/// Returns true only when the player declines. A confirm instead switches m_State to
		/// ADD_LIST_UPDATE and returns false. m_ConfirmState is not reset in CLOSE, so later calls
		/// repeat the CLOSE step.
		/// </summary>
		protected bool ConfirmFlow()
		{
			bool ret = false;

			switch(m_ConfirmState) {
			case CONFIRM_STATE.FADE:
				Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
				Field.Instance.m_FieldUI.FadeIn(0.4f);
				// Advances FADE to CONFIRM by its enum order, so the confirm window opens on the
				// next call.
				m_ConfirmState++;
				break;
			case CONFIRM_STATE.CONFIRM:
				Field.Instance.m_FieldUI.SetConfirmText(m_ConfirmSkillText);
				Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
				Field.Instance.m_FieldUI.SetConfirmButtonActive(true);
				if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop()) {
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(m_CountStartPlayer);
				}
				// The callbacks stop the clock and jump straight to CLOSE, skipping CONFIRM_WAIT.
				// Only the blue button clears the fade here; CLOSE fades out again for both
				// buttons.
				Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(delegate
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					m_IsSelectConfirm = false;
					m_ConfirmState = CONFIRM_STATE.CLOSE;
				} );
				Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(delegate
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					Field.Instance.m_FieldUI.FadeOut(null, 0f);
					m_IsSelectConfirm = true;
					m_ConfirmState = CONFIRM_STATE.CLOSE;
				} );
				m_ConfirmState = CONFIRM_STATE.CONFIRM_WAIT;
				break;
			case CONFIRM_STATE.CLOSE:
				Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
				Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
				Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
				if(m_IsSelectConfirm) {
					m_State = STATE.ADD_LIST_UPDATE;
				} else {
					ret = true;
				}
				break;
			}

			return ret;
		}

		/// <summary>
		/// Returns true once the selection lists are filled. is_drop_move chooses how indices are
		/// read back: from the selection list through OutDrop, or from each card's PosIndex through
		/// Out.
		/// </summary>
		protected bool SelectListFlow(PhaseBase phase, StateInfo state_info, CardInfo info, bool is_drop_move)
		{
			bool ret = false;
			switch(m_DefState) {
			case DEF_STATE.IN:
				Field.Instance.m_FieldUI.SetConfirmText(m_ConfirmText);
				// The window sits in the upper position when the player in state_info owns the
				// zone being chosen from; otherwise it sits lower.
				Field.Instance.m_FieldUI.SetConfirmWindowPos(state_info.PlayPlayerID == m_CurrentPlayer.Info.ID ? Defines.CONFRIM_WIN_UP_Y : Defines.CONFRIM_WIN_DOWN_Y);
				Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
				// The EXTRA_IGNORE selection type is set only when the cards are headed to a
				// character slot or the bullet zone.
				if(m_ToPostion == CardInfo.POSITION.CHARACTER || m_ToPostion == CardInfo.POSITION.BULLET) {
					Field.Instance.m_SelectCardListFlow.SetSelectType(Battle.SelectCardList.TYPE.EXTRA_IGNORE);
				}
				Field.Instance.m_SelectCardListFlow.In(phase, m_CurrentPlayer, m_PlayerType, m_TargetPosition);
				Field.Instance.m_HandScrollList.End();
				m_DefState = DEF_STATE.SELECT;
				break;
			case DEF_STATE.SELECT:
				if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop()) {
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(m_CountStartPlayer);
				}

				// The chess clock restarts on every frame while it is stopped, so time keeps
				// counting until the list reports a finished choice.
				if(Field.Instance.m_SelectCardListFlow.Update()) {
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					// Sets the button type to NEXT and then straight to INVALID in the same frame,
					// so it ends as INVALID.
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT, false);
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
					if(is_drop_move) {
						SelectOutDrop();
					} else {
						SelectOut();
					}
					m_DefState = DEF_STATE.OUT_WAIT;
				}
				break;
			case DEF_STATE.CONNECT_WAIT:
				// Rebuilds the selection from stored indices. For example, m_SelectNum 2 with
				// indices [3, 0] takes the cards at positions 3 and 0 of the source list. Each
				// index must be in range for that list.
				List<CardInfo> target_list = GetTargetList(m_TargetPosition);

				for(int i = 0 ; i < m_SelectNum ; ++i) {
					m_SelectCardList.Add(target_list[m_SelectIndex[i]].Card);
				}
				m_DefState = DEF_STATE.OUT;
				
				break;
			case DEF_STATE.OUT:
				ret = true;
				break;
			}
			return ret;
		}

		/// <summary>
		/// The lists are filled inside the Out callback, and only then does the state move from
		/// OUT_WAIT to OUT. Indices come from each card's current PosIndex.
		/// </summary>
		private void SelectOut()
		{
			Field.Instance.m_SelectCardListFlow.Out(delegate {
				m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
				for(int i=0; i<m_SelectNum; i++)
				{
					m_SelectCard.Add(Field.Instance.m_SelectCardListFlow.GetSelectCard(i));
					m_SelectIndex.Add(m_SelectCard[i].Info.PosIndex);
				}
				m_DefState = DEF_STATE.OUT;
			});
		}
		/// <summary>
		/// Like SelectOut, but the index of each card comes from the selection list itself rather
		/// than from the card's PosIndex.
		/// </summary>
		private void SelectOutDrop()
		{
			Field.Instance.m_SelectCardListFlow.OutDrop(delegate {
				m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
				for(int i=0; i<m_SelectNum; i++)
				{
					m_SelectCard.Add(Field.Instance.m_SelectCardListFlow.GetSelectCard(i));
					m_SelectIndex.Add(Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i));
				}
				m_DefState = DEF_STATE.OUT;
			});
		}
	}

	/// <summary>1枚ハンド処理のクラス</summary>
	public class SelectCardToHand : DefaultSelectCardListFlow
	{
		protected AddCardToHand		m_AddCardToHand	= new AddCardToHand();
		
		public SelectCardToHand(CardInfo.POSITION target_pos) : base(target_pos) { m_ToPostion = CardInfo.POSITION.HAND; }

		public void TypeClear()
		{
			m_AddCardToHand.Clear();
			BaseTypeClear();
		}

		public void StartFlow(bool is_play, Player player, Player target_player)
		{
			m_CountStartPlayer = player.HeroCard.PlayerType;
			m_ConfirmText = StringTable.Instance.GetText("Battle_Confirm_Select_Target");
			BaseStartFlow(is_play, player, target_player);
		}

		/// <summary>
		/// Hands the cards to the helper as an array once selection returns true, copying the
		/// shuffle flag. From then on it returns whatever the helper's UpdateFlow reports.
		/// </summary>
		public bool UpdateFlow(PhaseBase phase, StateInfo state_info, CardInfo info)
		{
			bool ret = false;

			switch(m_State) {
			case STATE.SELECT_UPDATE:
				if( SelectListFlow(phase, state_info, info, false) ) {
					m_AddCardToHand.StartFlow(info, m_IsPlay, m_SelectNum, m_SelectCard.ToArray(), m_TargetPosition);
					m_AddCardToHand.m_IsShuffle = m_IsShuffle;
					m_State = STATE.ADD_LIST_UPDATE;
				}
				break;
			case STATE.ADD_LIST_UPDATE:
				if( m_AddCardToHand.UpdateFlow(phase, state_info, info, m_CurrentPlayer, m_TargetPlayer) ) {
					ret = true;
				}
				break;
			}

			return ret;
		}
	}

	/// <summary>1枚トラッシュ処理のクラス</summary>
	public class SelectCardToDrop : DefaultSelectCardListFlow
	{
		protected AddCardToDrop	m_AddCardToDrop	= new AddCardToDrop();
		protected bool			m_IsSkillDrop;
		
		public SelectCardToDrop(CardInfo.POSITION target_pos) : base(target_pos) { m_ToPostion = CardInfo.POSITION.DROP; }

		public void TypeClear()
		{
			m_AddCardToDrop.Clear();
			BaseTypeClear();
		}

		/// <summary>
		/// With is_skill_drop the helper plays an effect and the players are swapped, so the cards
		/// come from target_player's zones.
		/// </summary>
		public void StartFlow(bool is_play, Player player, Player target_player, bool is_skill_drop=false)
		{
			m_CountStartPlayer = player.HeroCard.PlayerType;
			m_ConfirmText = StringTable.Instance.GetText("Battle_Confirm_Select_Drop");
			m_IsSkillDrop = is_skill_drop;
			if(is_skill_drop == false) {
				BaseStartFlow(is_play, player, target_player);
			} else {
				m_AddCardToDrop.SetPlayEffect();
				BaseStartFlow(is_play, target_player, player);
			}
		}

		public bool UpdateFlow(PhaseBase phase, StateInfo state_info, CardInfo info)
		{
			bool ret = false;

			switch(m_State) {
			case STATE.SELECT_UPDATE:
				// Normal drops read indices back through OutDrop. Skill drops use the PosIndex
				// path.
				if( SelectListFlow(phase, state_info, info, (m_IsSkillDrop==false) ) ) {
					m_AddCardToDrop.StartFlow(info, m_IsPlay, m_SelectNum, m_SelectCard.ToArray(), m_TargetPosition);
					m_AddCardToDrop.m_IsShuffle = m_IsShuffle;
					m_State = STATE.ADD_LIST_UPDATE;
				}
				break;
			case STATE.ADD_LIST_UPDATE:
				if( m_AddCardToDrop.UpdateFlow(phase, state_info, info, m_CurrentPlayer, m_TargetPlayer) ) {
					ret = true;
				}
				break;
			}

			return ret;
		}
		public void SetPlayEffect()
		{
			m_AddCardToDrop.SetPlayEffect();
		}
	}

	/// <summary>1枚リチャージ処理のクラス</summary>
	public class SelectCardToEnergy : DefaultSelectCardListFlow
	{
		/// <summary>
		/// Picks the confirm text in StartFlow. BREAK also swaps the players and turns on the
		/// helper's play effect. Any value not listed leaves the flow unstarted.
		/// </summary>
		public enum TYPE
		{
			DEFAULT,
			BREAK,
			CHARGE,
		}

		protected AddCardToEnergy	m_AddCardToEnergy	= new AddCardToEnergy();
		
		public SelectCardToEnergy(CardInfo.POSITION target_pos) : base(target_pos) { m_ToPostion = CardInfo.POSITION.ENERGY; }

		public void TypeClear()
		{
			m_AddCardToEnergy.Clear();
			BaseTypeClear();
		}

		public void StartFlow(bool is_play, Player player, Player target_player, TYPE type = TYPE.DEFAULT)
		{
			m_CountStartPlayer = player.HeroCard.PlayerType;
			switch( type )
			{
			case TYPE.DEFAULT:
				m_ConfirmText = StringTable.Instance.GetText("Battle_Confirm_Select_Target");
				BaseStartFlow(is_play, player, target_player);
				break;
			case TYPE.BREAK:
				m_ConfirmText = StringTable.Instance.GetText("Battle_Confirm_Select_Break");
				m_AddCardToEnergy.SetPlayEffect();
				BaseStartFlow(is_play, target_player, player);
				break;
			case TYPE.CHARGE:
				m_ConfirmText = StringTable.Instance.GetText("Battle_Place_Energy");
				BaseStartFlow(is_play, player, target_player);
				break;
			}
		}

		public bool UpdateFlow(PhaseBase phase, StateInfo state_info, CardInfo info)
		{
			bool ret = false;

			switch(m_State) {
			case STATE.SELECT_UPDATE:
				if( SelectListFlow(phase, state_info, info, false) ) {
					m_AddCardToEnergy.StartFlow(info, m_IsPlay, m_SelectNum, m_SelectCard.ToArray(), m_TargetPosition);
					m_AddCardToEnergy.m_IsShuffle = m_IsShuffle;
					m_State = STATE.ADD_LIST_UPDATE;
				}
				break;
			case STATE.ADD_LIST_UPDATE:
				if( m_AddCardToEnergy.UpdateFlow(phase, state_info, info, m_CurrentPlayer, m_TargetPlayer) ) {
					ret = true;
				}
				break;
			}

			return ret;
		}

		public void SetPlayEffect()
		{
			m_AddCardToEnergy.SetPlayEffect();
		}
	}

	/// <summary>1枚バレット処理のクラス</summary>
	public class SelectCardToBullet : DefaultSelectCardListFlow
	{
		protected AddCardToBullet	m_AddCardToBullet	= new AddCardToBullet();
		
		public SelectCardToBullet(CardInfo.POSITION target_pos) : base(target_pos) { m_ToPostion = CardInfo.POSITION.BULLET; }

		public void TypeClear()
		{
			m_AddCardToBullet.Clear();
			BaseTypeClear();
		}

		public void StartFlow(bool is_play, Player player, Player target_player)
		{
			m_CountStartPlayer = player.HeroCard.PlayerType;
			m_ConfirmText = StringTable.Instance.GetText("Battle_Confirm_Select_Target");
			BaseStartFlow(is_play, player, target_player);
		}

		public bool UpdateFlow(PhaseBase phase, StateInfo state_info, CardInfo info)
		{
			bool ret = false;

			switch(m_State) {
			case STATE.SELECT_UPDATE:
				if( SelectListFlow(phase, state_info, info, false) ) {
					m_AddCardToBullet.StartFlow(info, m_IsPlay, m_SelectNum, m_SelectCard.ToArray(), m_TargetPosition);
					m_AddCardToBullet.m_IsShuffle = m_IsShuffle;
					m_State = STATE.ADD_LIST_UPDATE;
				}
				break;
			case STATE.ADD_LIST_UPDATE:
				if( m_AddCardToBullet.UpdateFlow(phase, state_info, info, m_CurrentPlayer, m_TargetPlayer) ) {
					ret = true;
				}
				break;
			}

			return ret;
		}
	}

	/// <summary>1枚デッキ処理のクラス</summary>
	public class SelectCardToDeck : DefaultSelectCardListFlow
	{
		protected AddCardToDeck		m_AddCardToDeck	= new AddCardToDeck();
		
		public SelectCardToDeck(CardInfo.POSITION target_pos) : base(target_pos) { m_ToPostion = CardInfo.POSITION.DECK; }

		public void TypeClear()
		{
			m_AddCardToDeck.Clear();
			BaseTypeClear();
		}

		public void StartFlow(bool is_play, Player player, Player target_player, string confirm_text="")
		{
			m_CountStartPlayer = player.HeroCard.PlayerType;
			// When no confirm_text is passed, the parameter's default falls back to the standard
			// target prompt.
			m_ConfirmText = confirm_text != string.Empty ? confirm_text : StringTable.Instance.GetText("Battle_Confirm_Select_Target");
			BaseStartFlow(is_play, player, target_player);
		}

		/// <summary>
		/// is_insert_head is passed to the deck helper only when selection finishes; on later calls
		/// it is ignored.
		/// </summary>
		public bool UpdateFlow(PhaseBase phase, StateInfo state_info, CardInfo info, bool is_insert_head)
		{
			bool ret = false;

			switch(m_State) {
			case STATE.SELECT_UPDATE:
				if( SelectListFlow(phase, state_info, info, false) ) {
					m_AddCardToDeck.StartFlow(info, m_IsPlay, m_SelectNum, m_SelectCard.ToArray(), m_TargetPosition, is_insert_head);
					m_AddCardToDeck.m_IsShuffle = m_IsShuffle;
					m_State = STATE.ADD_LIST_UPDATE;
				}
				break;
			case STATE.ADD_LIST_UPDATE:
				if( m_AddCardToDeck.UpdateFlow(phase, state_info, info, m_CurrentPlayer, m_TargetPlayer) ) {
					ret = true;
				}
				break;
			}

			return ret;
		}
	}

	/// <summary>1枚キャラクター処理のクラス</summary>
	public class SelectCardToBattlePlace : DefaultSelectCardListFlow
	{
		protected AddBattlePlace	m_AddBattlePlace	= new AddBattlePlace();
		/// <summary>
		/// Copied to the helper's m_IsRest at the moment selection finishes, so it must be set
		/// before then.
		/// </summary>
		public bool SetRest;
		public SelectCardToBattlePlace(CardInfo.POSITION target_pos) : base(target_pos) { m_ToPostion = CardInfo.POSITION.CHARACTER; }

		public void TypeClear()
		{
			m_AddBattlePlace.Clear();
			BaseTypeClear();
		}

		public void StartFlow(bool is_play, Player player, Player target_player)
		{
			m_CountStartPlayer = player.HeroCard.PlayerType;
			m_ConfirmText = StringTable.Instance.GetText("Battle_Confirm_Select_Target");
			BaseStartFlow(is_play, player, target_player);
		}

		public bool UpdateFlow(PhaseBase phase, StateInfo state_info, CardInfo info)
		{
			bool ret = false;

			switch(m_State) {
			case STATE.SELECT_UPDATE:
				if( SelectListFlow(phase, state_info, info, false) ) {
					m_AddBattlePlace.StartFlow(info, m_IsPlay, m_SelectNum, m_SelectCard.ToArray(), m_TargetPosition);
					m_AddBattlePlace.m_IsShuffle = m_IsShuffle;
					m_AddBattlePlace.m_IsRest = SetRest;
					m_State = STATE.ADD_LIST_UPDATE;
				}
				break;
			case STATE.ADD_LIST_UPDATE:
				if( m_AddBattlePlace.UpdateFlow(phase, state_info, info, m_CurrentPlayer, m_TargetPlayer) ) {
					ret = true;
				}
				break;
			}

			return ret;
		}

		/// <summary>
		/// Both getters pass through to the battle-place helper, so they show whatever drop count
		/// and indices it holds.
		/// </summary>
		public int		m_DropNum		{get { return m_AddBattlePlace.GetDropNum(); } }
		public List<int> m_DropIndex	{get { return m_AddBattlePlace.GetDropIndex(); } }

		public void		AddDropIndex(int drop_index)
		{
			m_AddBattlePlace.AddDropIndex(drop_index);
		}
	}
}
