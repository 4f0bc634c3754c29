/*
 * Drives a hero card that carries two CardInfo records: the base form shown on its front face and
 * an optional evolved form shown on its back. SetHeroCard is the setup entry point; it binds both
 * records and their skills to this card, loads both face textures and builds the CardStatus, while
 * SetCard only logs. GetCardInfo returns the evolved record once the base record reports IsEvert.
 * Update, CheckActive and the status refresh all go through GetCardInfo, so they follow the
 * current form. The Change methods mirror the info plates onto the other face and swap aura
 * effects, and the Possible methods start or stop the pre-change aura for the local player only.
 */
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// ヒーローカードクラス
    /// </summary>
    public class HeroCard : Card
    {
        /// <summary>
        /// Stays null when SetHeroCard receives a single-element array, and GetEvertCardInfo then
        /// returns null.
        /// </summary>
        protected CardInfo m_EvolutionCardInfo;
        /// <summary>
        /// Shared by the evolution and cooperation paths. It holds only the most recently started
        /// aura, and each Stop call acts on that one.
        /// </summary>
        private ParticleSystem m_EvolutionEffect;
        /// <summary>
        /// Set only when an evolved record exists; SetBackCardShow(true) reads its texture.
        /// </summary>
        private Sprite m_BackSprite;

        public override void SetCard( CardInfo info, Material back_mat )
        {
            Debug.LogError( "Please Use SetHeroCard Function !" );
        }

        /// <summary>
        /// info[0] is the base record and info[1], when present, is the evolved one. Any further
        /// elements are ignored, and the array must hold at least one.
        /// </summary>
        public void SetHeroCard( CardInfo[] info )
        {
            m_CardInfo = info[0];
            // Back-links the record and each of its skills to this card, so code starting from a
            // record or a skill reaches this HeroCard.
            m_CardInfo.Card = this;
            m_CardInfo.SetEvertInfo();

            for( int i = 0; i < m_CardInfo.SkillList.Count; i++ )
            {
                m_CardInfo.SkillList[i].Card = this;
            }

            if( info.Length > 1 )
            {
                m_EvolutionCardInfo = info[1];
                m_EvolutionCardInfo.Card = this;
                m_EvolutionCardInfo.SetEvertInfo();

                for( int i = 0; i < m_EvolutionCardInfo.SkillList.Count; i++ )
                {
                    m_EvolutionCardInfo.SkillList[i].Card = this;
                }
            }

            Sprite front_sprite = BattleResource.Instance.GetCardSprite( m_CardInfo.ImageID );
            // Renderer.material gives this renderer its own material copy, so the texture change
            // does not spread to other cards that share the material.
            m_Front.GetComponent<Renderer>().material.mainTexture = front_sprite.texture;

            // Without an evolved record the back face keeps whatever texture its material already
            // had.
            if( m_EvolutionCardInfo != null )
            {
                m_BackSprite = BattleResource.Instance.GetCardSprite( m_EvolutionCardInfo.ImageID );
                m_Back.GetComponent<Renderer>().material.mainTexture = m_BackSprite.texture;
            }

            // Built last so the status sees the bound records; it starts from the form that is
            // current at setup time.
            m_CardStatus = new CardStatus( gameObject, this, GetCardInfo() );
        }

        public override CardInfo GetCardInfo( bool before = false )
        {
            if( before )
            {
                return m_CardInfo;
            }

            // IsEvert is asked of the base record, so the base record decides which record every
            // caller without before=true sees.
            return m_CardInfo.IsEvert() ? m_EvolutionCardInfo : m_CardInfo;
        }

        public override CardInfo GetEvertCardInfo()
        {
            return m_EvolutionCardInfo;
        }

        public override bool IsEvolution()
        {
            // Tests the base record's EVOLUTION state, whatever form is currently shown.
            return m_CardInfo.IsState( CardInfo.STATE.EVOLUTION );
        }

        /// <summary>
        /// Aura and sound play only for the local player's card; disabling stops the effect only
        /// if one was stored.
        /// </summary>
        public override void SetEvolutionPossible( bool enable )
        {
            if( m_CardInfo.PlayerType == Defines.PLAYER.PLAYER )
            {
                if( enable )
                {
                    DSM.Play( "SE", "53_KakuseiStr" );
                    m_EvolutionEffect = EffectManager.Instance.PlayLoop( EffectManager.EFFECT.AURA_EVOLUTION_BEFORE, gameObject );
                }
                else if( m_EvolutionEffect != null )
                {
                    m_EvolutionEffect.Stop();
                }
            }
        }

        public override void ChangeEvolution()
        {
            // Negating x and z mirrors each plate through the card's vertical axis onto the other
            // face, for example (0.3, 0.01, -0.4) becomes (-0.3, 0.01, 0.4). The 180 degree turn
            // below then makes each plate face outward there.
            m_PowerPlate.transform.localPosition = new Vector3( m_PowerPlate.transform.localPosition.x * -1.0f, m_PowerPlate.transform.localPosition.y, m_PowerPlate.transform.localPosition.z * -1.0f );
            m_SkillPlate.transform.localPosition = new Vector3( m_SkillPlate.transform.localPosition.x * -1.0f, m_SkillPlate.transform.localPosition.y, m_SkillPlate.transform.localPosition.z * -1.0f );
            m_EvolutionPlate.transform.localPosition = new Vector3( m_EvolutionPlate.transform.localPosition.x * -1.0f, m_EvolutionPlate.transform.localPosition.y, m_EvolutionPlate.transform.localPosition.z * -1.0f );
            m_SelectPlate.transform.localPosition = new Vector3( m_SelectPlate.transform.localPosition.x * -1.0f, m_SelectPlate.transform.localPosition.y, m_SelectPlate.transform.localPosition.z * -1.0f );

            m_PowerPlate.transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, 180.0f, 0.0f ) );
            m_SkillPlate.transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, 180.0f, 0.0f ) );
            m_EvolutionPlate.transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, 180.0f, 0.0f ) );
            m_SelectPlate.transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, 180.0f, 0.0f ) );

            // The after-change aura replaces the stored reference, so later Stop calls act on it.
            m_EvolutionEffect = EffectManager.Instance.PlayLoop( EffectManager.EFFECT.AURA_EVOLUTION_AFTER, gameObject );

            // GetCardInfo returns the evolved record only if the base record already reports
            // IsEvert. That state has to be set before this call for the status to show evolved
            // values.
            m_CardStatus.UpdateParam( GetCardInfo() );
        }

        public void SetBackCardShow( bool enable )
        {
            // Passing true restores the evolved image and false clears the back texture. True
            // relies on m_BackSprite, so it applies only to cards that got an evolved record.
            m_Back.GetComponent<Renderer>().material.mainTexture = enable ? m_BackSprite.texture : null;
        }

        public override bool IsCooperation()
        {
            return m_CardInfo.IsState( CardInfo.STATE.COOPERATION );
        }

        /// <summary>
        /// Mirrors SetEvolutionPossible, with the same sound and the same pre-change aura.
        /// </summary>
        public override void SetCooperationPossible( bool enable )
        {
            if( m_CardInfo.PlayerType == Defines.PLAYER.PLAYER )
            {
                if( enable )
                {
                    DSM.Play( "SE", "53_KakuseiStr" );
                    m_EvolutionEffect = EffectManager.Instance.PlayLoop( EffectManager.EFFECT.AURA_EVOLUTION_BEFORE, gameObject );
                }
                else if( m_EvolutionEffect != null )
                {
                    m_EvolutionEffect.Stop();
                }
            }
        }

        public override void ChangeCooperation( bool enable )
        {
            // Positions are negated on every call, so an enable call followed by a disable call
            // restores them. The rotation is set absolutely, to 180 or 0 degrees depending on
            // enable.
            m_PowerPlate.transform.localPosition = new Vector3( m_PowerPlate.transform.localPosition.x * -1.0f, m_PowerPlate.transform.localPosition.y, m_PowerPlate.transform.localPosition.z * -1.0f );
            m_SkillPlate.transform.localPosition = new Vector3( m_SkillPlate.transform.localPosition.x * -1.0f, m_SkillPlate.transform.localPosition.y, m_SkillPlate.transform.localPosition.z * -1.0f );
            m_EvolutionPlate.transform.localPosition = new Vector3( m_EvolutionPlate.transform.localPosition.x * -1.0f, m_EvolutionPlate.transform.localPosition.y, m_EvolutionPlate.transform.localPosition.z * -1.0f );
            m_SelectPlate.transform.localPosition = new Vector3( m_SelectPlate.transform.localPosition.x * -1.0f, m_SelectPlate.transform.localPosition.y, m_SelectPlate.transform.localPosition.z * -1.0f );

            float spin_y = enable ? 180 : 0;
            m_PowerPlate.transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, spin_y, 0.0f ) );
            m_SkillPlate.transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, spin_y, 0.0f ) );
            m_EvolutionPlate.transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, spin_y, 0.0f ) );
            m_SelectPlate.transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, spin_y, 0.0f ) );

            if( enable )
            {
                m_EvolutionEffect = EffectManager.Instance.PlayLoop( EffectManager.EFFECT.AURA_EVOLUTION_AFTER, gameObject );
            }
            else if( m_EvolutionEffect != null )
            {
                m_EvolutionEffect.Stop();
            }

            m_CardStatus.UpdateParam( GetCardInfo() );
        }

        void Start()
        {
            StartBase();
        }

        /// <summary>
        /// Runs each frame on the current form's record. The SELECT and TU_TARGET states pulse both
        /// faces' alpha at 0.5 plus m_SelectColor, and only SELECT shows the select plate.
        /// </summary>
        void Update()
        {
            CardInfo info = GetCardInfo();
            UpdateBase( info );

            if( info.IsState( CardInfo.STATE.SELECT ) )
            {
                m_Front.GetComponent<Renderer>().material.color = new Color( 1, 1, 1, 0.5f + m_SelectColor );
                m_Back.GetComponent<Renderer>().material.color = new Color( 1, 1, 1, 0.5f + m_SelectColor );
                m_SelectPlate.SetActive( true );
                SetSelectPlateRotate( info );
            }
            else if( info.IsState( CardInfo.STATE.TU_TARGET ) )
            {
                m_Front.GetComponent<Renderer>().material.color = new Color( 1, 1, 1, 0.5f + m_SelectColor );
                m_Back.GetComponent<Renderer>().material.color = new Color( 1, 1, 1, 0.5f + m_SelectColor );
                m_SelectPlate.SetActive( false );
            }
            else
            {
                m_SelectPlate.SetActive( false );
                if( m_Front.activeSelf )
                {
                    // The tween check keeps the 0.2 second fade back to 0.5 alpha from restarting
                    // on every frame while it runs.
                    if( m_Front.GetComponent<Renderer>().material.color.a > 0.5f && !LeanTween.isTweening( m_Front.gameObject ) )
                    {
                        LeanTween.alpha( m_Front.gameObject, 0.5f, 0.2f ).setEase( LeanTweenType.linear );
                    }
                }

                if( m_Back.activeSelf )
                {
                    if( m_Back.GetComponent<Renderer>().material.color.a > 0.5f && !LeanTween.isTweening( m_Back.gameObject ) )
                    {
                        LeanTween.alpha( m_Back.gameObject, 0.5f, 0.2f ).setEase( LeanTweenType.linear );
                    }
                }
            }
        }

        public override Vector3 GetPositionRotate( CardInfo info, Vector3 trans )
        {
            // Attack and rest come from the passed record, but the evolved test uses the base
            // record.
            bool is_attack = info.IsState( CardInfo.STATE.ATTACK );
            bool is_rest = info.IsState( CardInfo.STATE.REST );
            bool is_evert = m_CardInfo.IsEvert();
            CardInfo.POSITION position = info.Position;

            Vector3 rot = base.GetPositionRotate( info, trans );

            switch( position )
            {
                case CardInfo.POSITION.HERO:
                    // On the hero slot an evolved card tilts to 330 degrees on x. For the other
                    // player, -30 is the same tilt, and the 180 on z rolls the card over.
                    if( is_evert )
                    {
                        rot = new Vector3( 330.0f, 180.0f, 0.0f );
                        if( m_CardInfo.PlayerType != Defines.PLAYER.PLAYER )
                        {
                            rot = new Vector3( -30.0f, 180.0f, 180.0f );
                        }
                    }
                    break;

                default:
                    // Elsewhere the evolved override applies only while attacking; for the other
                    // player 180 is added to z, giving (330, 180, 180).
                    if( is_attack && is_evert )
                    {
                        rot = new Vector3( 330.0f, 180.0f, 0.0f );
                        if( m_CardInfo.PlayerType != Defines.PLAYER.PLAYER )
                        {
                            rot += new Vector3( 0.0f, 0.0f, 180.0f );
                        }
                    }
                    break;
            }

            // Resting turns an evolved card a further -90 on z, so the local player's hero at rest
            // ends at (330, 180, -90).
            if( is_evert && is_rest )
            {
                rot += new Vector3( 0.0f, 0.0f, -90.0f );
            }

            return rot;
        }

        protected override void CheckActive( CardInfo info )
        {
            // While moving, controlled or in a battle effect, both faces stay visible. Otherwise
            // only the face of the current form shows: the back when evert, the front when not.
            if( info.IsState( CardInfo.STATE.MOVE ) || info.IsState( CardInfo.STATE.CONTROL ) || info.IsState( CardInfo.STATE.BTL_EFFECT ) )
            {
                m_Front.SetActive( true );
                m_Back.SetActive( true );
            }
            else if( info.IsEvert() )
            {
                m_Front.SetActive( false );
                m_Back.SetActive( true );
            }
            else
            {
                m_Front.SetActive( true );
                m_Back.SetActive( false );
            }
        }
    }
}
