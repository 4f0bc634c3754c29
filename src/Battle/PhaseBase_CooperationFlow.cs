/*
 * Ends a cooperation demo. CardRetComplete returns the card to the "Card" sorting layer and the
 * Default layer, and stops each queued demo sound. It clears the field fade, hides the frame and
 * moves the flow to its queued next state. It then detaches and destroys the cut-in objects.
 * COOPERATION lists the demo stages in order, and SOUNDID indexes the two demo sounds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public partial class PhaseBase
    {
        public partial class CooperationFlow : EvertFlow
        {
            // コラボレーションデモ演出
            public enum COOPERATION
            {
                NONE = 0,           // なし
                CUT_IN_WAIT,        // カットイン効果音 + ふたつのカオが中央に寄る
                CUT_IN_FADE,        // カットイン再生 + 画面フェード
                ANIM_START,         // バトルアニメ再生
                OUT
            }

            private enum SOUNDID
            {
                COOPERATIONDEMO_1 = 0,
                COOPERATIONDEMO_2 = 1,
                NUM
            }

            //演出終了、アニメーション開始
            private void CardRetComplete()
            {
                m_Card.ChangeCooperation(true);
                m_Card.SetSortingLayer("Card");//Layerを手札に戻す
                m_Card.SetLayer(LayerMask.NameToLayer("Default"));//Defaultに

                //中割り防止◆予約音停止
                for( int i = 0; i < m_SoundPlayID.Length ; i++ ){
                    DSM.Stop( m_SoundPlayID[ i ] );
                }

                Field.Instance.m_FieldUI.SetFadeColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
                m_Frame.gameObject.SetActive(false);
                // The demo stage is over at this point, so the queued next state becomes the
                // current one.
                m_DefState = m_DefNextState;

                // 親解除
                m_CutInL.transform.parent = null;
                m_CutInR.transform.parent = null;
                if( m_CutInC != null ) { m_CutInC.transform.parent = null; }

                // カットインを破棄してメモリを解放します
                Object.Destroy(m_CutInL);
                Object.Destroy(m_CutInR);
                if (m_CutInC != null) { Object.Destroy(m_CutInC); }
                // Clearing the references keeps later code from touching destroyed objects. The
                // centre cut-in is optional, so it is only detached and destroyed when present.
                m_CutInL = null;
                m_CutInR = null;
                m_CutInC = null;
            }
        }
    }
};
