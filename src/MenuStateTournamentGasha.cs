/*
 * Runs a tournament gacha draw. It sends the first pending gacha count entry to the server,
 * collects the rewarded cards and plays a GachaLotEffect for each card in turn. Phases go CONNECT
 * → LOAD_WAIT → IN → UPDATE. Each effect's end callback returns to LOAD_WAIT for the next card,
 * and the draw ends when no cards are left. Errors open an OK dialog that fades in and exits, and
 * Home is requested in Start as the state that follows.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using LitJson;

public class MenuStateTournamentGasha : MenuStateBase
{
	[SerializeField]
	private GachaLotEffect m_GachaLotEffectPrefab = null;
	private GachaLotEffect m_GachaLotEffect = null;

	/// <summary>
	/// Only the first entry is sent to the server.
	/// </summary>
	private List<T_gasha_count_data> m_GashaCountList = null;
	private List<GashaRewardData> m_GashaDataList = null;

	/// <summary>
	/// Set when the effect fails to load; IN then moves to LOAD_ERROR. That phase has no case in
	/// UpdateProc, so the state waits there until the dialog's OK exits it.
	/// </summary>
	private bool m_is_error = false;

	// ガシャ情報
	private class GashaRewardData {
		public string m_card_id;
		public bool m_is_new;

		public GashaRewardData()
		{
			Clear();
		}
		public GashaRewardData( string card_id, bool is_new ) 
		{
			m_card_id = card_id;
			m_is_new = is_new;
		}
		public void Clear()
		{
			m_card_id = string.Empty;
			m_is_new = false;
		}
	}

	enum PHASE
	{
		CONNECT,
		LOAD_WAIT,
		LOAD_ERROR,
		IN,
		UPDATE,
		OUT,
		EXIT,
	};

	// Use this for initialization
	void Start () 
	{
		m_ParentScene.SetReturnBtnEnable(false);
		m_ParentScene.SetStateChangeButtonVisible(false);
		m_ParentScene.SetUserStatusVisible(false);

		m_GashaCountList = GashaCountDataManager.Get();
        m_GashaDataList = new List<GashaRewardData>();
        // Home is requested up front, so every way out of this state (empty data, an error, or the
        // last card) leads there.
        ReqChangeState(MenuSceneMain.MenuState.Home);
		SetPhase((int)PHASE.CONNECT);
    }
	
	protected override void UpdateProc()
	{	

		switch( (PHASE)GetPhase() )
		{
			case PHASE.CONNECT:
			{
				if( IsPhaseInit() )
				{
					// With nothing to draw, the state goes straight to EXIT with no fade.
					if( m_GashaCountList.Count <= 0 )
					{
						StateOuit();
						break;
					}

					// The request is sent once, on the phase's first frame. The phase stays
					// CONNECT until the callback either moves it to LOAD_WAIT or opens the error
					// dialog.
					new ConnectTournamentPlayGasha( m_GashaCountList[0].gasha_id, m_GashaCountList[0].playable_count.ToString(), m_GashaCountList[0].type, (ConnectBase connect, ResponseData response ) => 
					{
						if( response.result )
						{
							JsonData dataJson  = response.dataJson;							
							JsonData jData = dataJson.GetField("GashaRewardData");
							if(jData != null){
								for(int i = 0; i < jData.Count; i++){
									JsonData data = jData[i];
									JsonData field;
									string card_id = String.Empty;
									string is_new = String.Empty;


									//---card_id---
									field = data.GetField("card_id");
									if( field != null )
									{
										card_id = field.ToString();
                                    }

                                    //---is_new---
                                    field = data.GetField("is_new");
                                    if(field != null){
                                        is_new = field.ToString();
                                    }
                                                              
                                    // is_new is true only when the field text is exactly "true"; a
                                    // missing field gives false, and a missing card_id gives an
                                    // empty id.
                                    m_GashaDataList.Add( new GashaRewardData( card_id, is_new == "true"));
							}
						}

							SetPhase( (int)PHASE.LOAD_WAIT );
						}else
						{
							DSM.Play("SE", "76_ScanFail");
							setErrorDialog( response.error );
						}
					});
				}
			}
			break;
			case PHASE.LOAD_WAIT:{
				if( IsPhaseInit() )
				{
					// LOAD_WAIT is reached again after each effect ends, so an empty list here
					// means every card has been shown.
					if( m_GashaDataList.Count <= 0 )
					{
						StateOuit();
						break;
					}

					GashaRewardData data = m_GashaDataList[0];

					// A card id not found in CardTable ends the state.
					M_card card = CardTable.Get( data.m_card_id );
					if( card == null )
					{
						StateOuit();
						break;
					}

					GachaLotEffect.CardRarity card_rarity = GachaLotEffect.GetCardRarity(card.rarity_id);
					m_GachaLotEffect = Instantiate(m_GachaLotEffectPrefab);
					m_GachaLotEffect.transform.SetParent(transform, false);
					m_GachaLotEffect.Type = GachaLotEffect.GachaType.Rare;
					m_GachaLotEffect.CardList.Add( new GachaLotEffect.CardInfo(int.Parse(data.m_card_id),card_rarity, data.m_is_new, -1, null ));

					// The shown card is removed, so the next LOAD_WAIT takes the following one.
					m_GashaDataList.RemoveAt(0);
				}

				if( m_GachaLotEffect.IsLoadFailed() )
				{
					setErrorDialog( StringTable.Instance.GetText("menu_gacha_lot_load_failed") );
					m_is_error = true;
				}

				// Every LOAD_WAIT frame that gets past the init checks fades the menu in and moves
				// to IN in the same frame.
				m_ParentScene.MenuFadeIn( 0.2f );
				SetPhase( (int)PHASE.IN );
			}
			break;
			case PHASE.IN:
			{
				if( !m_ParentScene.IsMenuFade() )
				{
					if( m_is_error )
					{
						SetPhase( (int)PHASE.LOAD_ERROR );
					}else{
						// When the effect ends, it is destroyed and the state returns to LOAD_WAIT
						// to show the next card.
						Action end_proc = ()=>{
							Destroy( m_GachaLotEffect.gameObject );
							SetPhase( (int)PHASE.LOAD_WAIT );
						};
						m_GachaLotEffect.StartEffect( end_proc );
						SetPhase( (int)PHASE.UPDATE );
					}
				}
			}
			break;
			case PHASE.UPDATE:
				break;
			case PHASE.OUT:
				// The fade-out starts only if one is not already running.
				if( IsPhaseInit() && !m_ParentScene.IsMenuFadeOut() )
				{
					m_ParentScene.MenuFadeOut( 0.2f );
				}
				if( !m_ParentScene.IsMenuFade() )
				{
					SetPhase( (int)PHASE.EXIT );
				}
				break;
			case PHASE.EXIT:
				if( IsPhaseInit() )
				{
					SetFinishState(true);
				}
				break;
		}
	}

	/// <summary>
	/// Jumps straight to EXIT with no fade, unlike StateOut.
	/// </summary>
	public void StateOuit()
	{
		SetPhase( (int)PHASE.EXIT );
	}

	public override void StateOut()
	{
		SetPhase( (int)PHASE.OUT );
	}

	/// <summary>
	/// The return button does nothing during the draw.
	/// </summary>
	public override void ProcReturnBtn()
	{
	}

	/// <summary>
	/// The dialog draws on the "Top" sorting layer at order 301. Its OK button fades the menu back
	/// in and exits through StateOuit.
	/// </summary>
	private void setErrorDialog( string message )
	{
		GameObject dialog_obj = Instantiate( m_ParentScene.m_CanvasDialogPrefab);
		dialog_obj.transform.SetParent(transform, false);
		CanvasDialog dialog = dialog_obj.GetComponent<CanvasDialog>();
		dialog.SetSortingLayer("Top");
		dialog.SetOrderInLayer(301);
		dialog.Init( message, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
		dialog.AddFade();
		dialog.Open();
		dialog.SetOnClickProc(()=>
		{
			m_ParentScene.MenuFadeIn( 0.2f );
			StateOuit();
		});
	}
}
