/*
 * Spawns particle effects from prefabs set in the inspector and removes them once they finish.
 * Each Play overload packs its arguments into an EffectInfo and calls Play(type, info). That
 * method instantiates the prefab for the type, parents it to this manager and records it in
 * m_EffectList. It then starts the effect at once or leaves it for Update to start after the
 * delay. EffectPlay positions, rotates, scales and layers the instance before playing it. Update
 * destroys each instance whose particle system has stopped or been destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    public class EffectManager : MonoBehaviour
    {
        /// <summary>
        /// Each value needs a case in GetEffectObject; NUM or any unlisted value logs an error and
        /// makes Play return null without spawning anything.
        /// </summary>
        public enum EFFECT
        {
            AURA_LEADER = 0,        // タスキ装着
            AURA_BATTLE,            // 戦闘の表示
            AURA_EVOLUTION_BEFORE,  // 進化前の表示
            AURA_EVOLUTION_AFTER,   // 進化後の表示
            SKILL_EXEC,             // 自分のスキル発動
            SKILL_UPPDER_FIELD,     // フィールド　効果を上昇するスキルを発動
            SKILL_UPPDER_HAND,      // 手札から　効果を上昇するスキルを発動
            SKILL_DOWNER_FIELD,     // フィールド　効果を下降させるスキルを発動
            SKILL_DOWNER_HAND,      // 手札から　効果を下降させるスキルを発動
            SKILL_BREAK,            // フィールド　破壊系スキルを発動
            SKILL_ATTACK,           // フィールド　攻撃系のスキルを発動
            SKILL_BARRIER,          // フィールド　防御系のスキルを発動
            AURA_UPGRADE,           // アップグレード 

            NUM
        }

        /// <summary>
        /// エフェクト再生に必要な情報をまとめた構造体
        /// </summary>
        public struct EffectInfo
        {
            public EFFECT type;                 // 再生するエフェクトのタイプ
            public GameObject obj;              // 再生するオブジェクト
            public Vector3 pos;                 // 再生位置
            public Vector3 rotate;              // 回転させる量
            /// <summary>
            /// Unset fields keep their defaults, so scale and layer are 0 unless an overload sets
            /// them. scale is read only when obj is null, where it multiplies the start size, so a
            /// scale of 0 there gives zero-sized particles.
            /// </summary>
            public float scale;                 // 拡縮させる量   
            public float delay;                 // 再生遅延
            public int layer;                   // レイヤー値
            public bool is_loop;                // ループ再生にするか
        }

        [SerializeField]
        GameObject Aura_Leader;
        [SerializeField]
        GameObject Aura_Battle;
        [SerializeField]
        GameObject EvolutionBeforeEffect;
        [SerializeField]
        GameObject EvolutionAfterEffect;
        [SerializeField]
        GameObject Skill_Exec;
        [SerializeField]
        GameObject Skill_Upper_Field;
        [SerializeField]
        GameObject Skill_Upper_Hand;
        [SerializeField]
        GameObject Skill_Downer_Field;
        [SerializeField]
        GameObject Skill_Downer_Hand;
        [SerializeField]
        GameObject Skill_Break;
        [SerializeField]
        GameObject Skill_Attack;
        [SerializeField]
        GameObject Skill_Barrier;
        [SerializeField]
        GameObject Aura_Upgrade;

        /// <summary>
        /// 再生中のエフェクトのデータ
        /// </summary>
        class EffectData
        {
            public EffectInfo info;             // 再生情報
            public GameObject effect_obj;       // 再生中のオブジェクト
            public ParticleSystem particle_system;   // ２次エフェクトを使用する場合はこっちで
            /// <summary>
            /// 0 means the effect is already playing; any other value is the Time.time at which
            /// Update should start it.
            /// </summary>
            public float delayTime;             // 再生待ち専用（待ち時間が設定されているときは0以外が入るようにする）
        }

        /// <summary>
        /// Used only as the list's initial capacity in Awake; more effects than this still play,
        /// and the list simply grows.
        /// </summary>
        const int EFFECT_MAX = 10;              // 同時再生可能なエフェクトの数

        private List<EffectData> m_EffectList = new List<EffectData>();
        private static EffectManager instance;

        /// <summary>
        /// Searches the scene on first use and caches the result; if none is found it logs an
        /// error, returns null, and searches again on the next access.
        /// </summary>
        public static EffectManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (EffectManager)FindObjectOfType(typeof(EffectManager));
                    if (instance == null)
                    {
                        Debug.LogError("EffectManager Instance Error");
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// エフェクトの再生処理の関数
        /// </summary>
        /// <param name="type">再生するエフェクトの種類</param>
        /// <param name="obj">再生するゲームオブジェクト</param>
        /// <param name="rot">回転させる量</param>
        public ParticleSystem Play(EFFECT type, GameObject obj, Vector3 rot = default(Vector3), float delay = 0.0f)
        {
            // Layer stays 0, and with a non-null obj neither pos nor scale is read.
            EffectInfo info = new EffectInfo();

            info.type = type;
            info.obj = obj;
            info.rotate = rot;
            info.delay = delay;

            return Play(type, info);
        }

        public ParticleSystem Play(EFFECT type, GameObject obj, Vector3 rot, int layer, float delay)
        {
            EffectInfo info = new EffectInfo();

            info.type = type;
            info.obj = obj;
            info.rotate = rot;
            info.delay = delay;
            info.layer = layer;

            return Play(type, info);
        }

        /// <summary>
        /// Places the effect by pos rather than a target; obj stays null, so EffectPlay takes its
        /// first branch and scale multiplies the start size.
        /// </summary>
        public ParticleSystem Play(EFFECT type, Vector3 pos, Vector3 rot, float scale, int layer, float delay = 0.0f)
        {
            EffectInfo info = new EffectInfo();

            info.type = type;
            info.pos = pos;
            info.rotate = rot;
            info.scale = scale;
            info.delay = delay;
            info.layer = layer;

            return Play(type, info);
        }

        /// <summary>
        /// ループ再生専用
        /// </summary>
        public ParticleSystem PlayLoop(EFFECT type, GameObject obj, float delay = 0.0f)
        {
            EffectInfo info = new EffectInfo();

            info.type = type;
            info.obj = obj;
            info.delay = delay;
            // With is_loop set, EffectPlay attaches the effect to obj with a fixed rotation, which
            // is why no rot is taken; if obj is null the loop flag is ignored.
            info.is_loop = true;

            return Play(type, info);
        }

        /// <summary>
        /// Returns the ParticleSystem even when playback is delayed, so callers may get a system
        /// that has not started yet. Returns null when the type has no prefab case.
        /// </summary>
        public ParticleSystem Play(EFFECT type, EffectInfo info)
        {
            GameObject obj = GetEffectObject(type);

            if (obj)
            {
                // 親子設定
                obj.transform.parent = this.transform;

                EffectData data = new EffectData();

                // データ設定
                data.info = info;
                data.effect_obj = obj;
                data.particle_system = obj.GetComponent<ParticleSystem>();

                // 遅延させるか判定(遅延させる場合はUpdateで再生する)
                if (info.delay > 0.0f)
                {
                    // With delay 1.5 at Time.time 10, delayTime becomes 11.5, and the first Update
                    // at or after 11.5 starts the effect.
                    data.delayTime = Time.time + info.delay;
                }
                else
                {
                    data.delayTime = 0;
                    EffectPlay(ref data);
                }

                // Added whichever path ran, so Update handles the cleanup of every spawned
                // instance.
                m_EffectList.Add(data);

                return data.particle_system;
            }

            return null;
        }

        void Awake()
        {
            // 動的なメモリ確保を極力行わない為にあらかじめ指定した数の要素を確保する。
            m_EffectList.Capacity = EFFECT_MAX;
        }

        void Update()
        {
            // Walks backwards so removing entry i does not shift entries still to be visited.
            for (int i = m_EffectList.Count - 1; i >= 0; --i)
            {
                // ディレイがあるかを判定
                if (m_EffectList[i].delayTime != 0)
                {
                    if (Time.time >= m_EffectList[i].delayTime)
                    {
                        // ディレイ後に再生
                        EffectData data = m_EffectList[i];
                        // EffectData is a class, so EffectPlay changes the same object the list
                        // holds.
                        EffectPlay(ref data);
                        m_EffectList[i].delayTime = 0;  // 処理を終えたのでディレイ時間を リセットしておく
                    }
                }
                else if (m_EffectList[i].particle_system == null || m_EffectList[i].particle_system.isStopped)  // ディレイがない場合は普通に再生終了を待つ
                {
                    // 終了したエフェクトの削除
                    GameObject.Destroy(m_EffectList[i].effect_obj);
                    // Entries leave the list only here. A looped effect parented to a destroyed
                    // target is caught by the null check.
                    m_EffectList[i].effect_obj = null;
                    m_EffectList[i].particle_system = null;
                    m_EffectList.Remove(m_EffectList[i]);
                }
            }
        }

        /// <summary>
        /// Instantiates a fresh copy of the prefab on each call; this manager keeps it until Update
        /// destroys it.
        /// </summary>
        GameObject GetEffectObject(EFFECT type)
        {
            // 現在のタイプの情報を元にゲームオブジェクトを取得して渡す
            switch (type)
            {
                case EFFECT.AURA_LEADER: return GameObject.Instantiate(Aura_Leader);
                case EFFECT.AURA_BATTLE: return GameObject.Instantiate(Aura_Battle);
                case EFFECT.AURA_EVOLUTION_BEFORE: return GameObject.Instantiate(EvolutionBeforeEffect);
                case EFFECT.AURA_EVOLUTION_AFTER: return GameObject.Instantiate(EvolutionAfterEffect);
                case EFFECT.SKILL_EXEC: return GameObject.Instantiate(Skill_Exec);
                case EFFECT.SKILL_UPPDER_FIELD: return GameObject.Instantiate(Skill_Upper_Field);
                case EFFECT.SKILL_UPPDER_HAND: return GameObject.Instantiate(Skill_Upper_Hand);
                case EFFECT.SKILL_DOWNER_FIELD: return GameObject.Instantiate(Skill_Downer_Field);
                case EFFECT.SKILL_DOWNER_HAND: return GameObject.Instantiate(Skill_Downer_Hand);
                case EFFECT.SKILL_BREAK: return GameObject.Instantiate(Skill_Break);
                case EFFECT.SKILL_ATTACK: return GameObject.Instantiate(Skill_Attack);
                case EFFECT.SKILL_BARRIER: return GameObject.Instantiate(Skill_Barrier);
                case EFFECT.AURA_UPGRADE: return GameObject.Instantiate(Aura_Upgrade);
                default: Debug.LogError("Not Found EffectType !"); break;
            }

            return null;
        }

        void EffectPlay(ref EffectData effect)
        {
            // 世界空間基準で座標にエフェクトを置く場合
            if (effect.info.obj == null)
            {
                // 親の座標情報を使用せずに出現座標を指定
                effect.effect_obj.transform.localPosition = effect.info.pos;
                // The instance is parented to this manager, so pos and rotate are relative to the
                // manager's transform.
                effect.effect_obj.transform.localRotation = Quaternion.Euler(effect.info.rotate);
                effect.particle_system.startSize *= effect.info.scale;
            }
            // 親子の関係を持たせてループ再生を行う場合
            else if (effect.info.is_loop)
            {
                // 出現座標を親座標に指定
                effect.effect_obj.transform.parent = effect.info.obj.transform;
                // Moves with the target. info.rotate is ignored and a fixed rotation of 90 degrees
                // about X is used. Every type except AURA_EVOLUTION_AFTER is also turned 180
                // degrees about Y.
                effect.effect_obj.transform.localPosition = Vector3.zero;

                // 座標を奥まで伸びていく表現を表示できるように調整
                if (effect.info.type == EFFECT.AURA_EVOLUTION_AFTER)
                {
                    effect.effect_obj.transform.localRotation = Quaternion.Euler(new Vector3(90.0f, 0.0f, 0.0f));
                }
                else
                {
                    effect.effect_obj.transform.localRotation = Quaternion.Euler(new Vector3(90.0f, 180.0f, 0.0f));
                }
            }
            // 座標は対象物の位置に出すが指親子の関係を持たせない場合
            else
            {
                // 対象物の位置に出現
                effect.effect_obj.transform.localPosition = effect.info.obj.transform.position;
                // The target's world position is written as a position local to the manager. The
                // start size is scaled by the target's X scale instead of info.scale.
                effect.particle_system.startSize *= effect.info.obj.transform.localScale.x;
                effect.effect_obj.transform.localRotation = Quaternion.Euler(effect.info.rotate);
            }

            // レイヤー値の指定(Effect用レイヤーは常に指定)
            UtilityFunc.SetSortingLayerRecursively(effect.effect_obj, "Effect");
            // Every effect gets the Effect sorting layer; the object layer comes from info and is
            // 0 unless the caller gave one.
            UtilityFunc.SetLayerRecursively(effect.effect_obj, effect.info.layer);

            // 再生
            effect.particle_system.Play();
        }
    }
}
