using UnityEngine;

/// <summary>
/// 揺れ(クエイク)のパラメータ
/// SetParam( 時間, 振幅, 速さ, 減衰 ) で開始し、毎フレーム Update() が返す横ずれ量を元の位置に足して揺らす。
/// 振幅は経過時間に応じて 減衰 の割合まで直線的に弱まる(0 なら弱まらない、1 なら最後に 0)。
/// </summary>
public class QuakeParam
{
	float m_Time;			// 揺れる時間(秒)
	float m_Power;			// 振幅
	float m_Speed;			// 速さ(角速度)
	float m_Attenuation;	// 減衰の割合
	float m_Elapsed;
	bool m_IsSet;

	public QuakeParam()
	{
		Reset();
	}

	public QuakeParam( float time, float power, float speed, float attenuation )
	{
		Reset();
		m_Time = time;
		m_Power = power;
		m_Speed = speed;
		m_Attenuation = attenuation;
	}

	/// <summary>
	/// 揺れの開始
	/// </summary>
	public void SetParam( float time, float power, float speed, float attenuation )
	{
		m_Time = time;
		m_Power = power;
		m_Speed = speed;
		m_Attenuation = attenuation;
		m_Elapsed = 0.0f;
		m_IsSet = true;
	}

	/// <summary>
	/// 1フレーム進めて、今の横ずれ量を返す。終わった後は 0
	/// </summary>
	public float Update()
	{
		if( !m_IsSet || IsEnd() )
		{
			return 0.0f;
		}
		m_Elapsed += Time.deltaTime;
		if( IsEnd() )
		{
			return 0.0f;
		}
		float rate = 1.0f - m_Attenuation * ( m_Elapsed / m_Time );
		return m_Power * rate * Mathf.Sin( m_Elapsed * m_Speed );
	}

	public bool IsParamSet()
	{
		return m_IsSet;
	}

	public bool IsEnd()
	{
		return m_Elapsed >= m_Time;
	}

	public void Reset()
	{
		m_Time = 0.0f;
		m_Power = 0.0f;
		m_Speed = 0.0f;
		m_Attenuation = 0.0f;
		m_Elapsed = 0.0f;
		m_IsSet = false;
	}
}
