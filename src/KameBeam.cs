using UnityEngine;

/// <summary>
/// 気弾ランチャー(KidanSingle、KidanSingleESS、KidanDeathBall)がプレハブから取り出す光線
/// 一本なら BeamBase のまま描き、複数なら KameBeamMulti が束ねる。
/// </summary>
public class KameBeam : BeamBase
{
}
