/*
 * A phase with no setup of its own; ending it always moves play to DRAW.
 */
using UnityEngine;

namespace Battle
{
    public class PhaseStart : PhaseBase
    {

        public PhaseStart() : base()
        {
        }

        public override StateInfo.PHASE End()
        {
            return StateInfo.PHASE.DRAW;
        }
    }

}
