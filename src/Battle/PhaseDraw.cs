/*
 * Draw phase with no behaviour of its own; it always continues to the charge phase.
 */
using UnityEngine;

namespace Battle
{
    public class PhaseDraw : PhaseBase
    {
        public PhaseDraw() : base()
        {    
        }

        public override StateInfo.PHASE End()
        {
            return StateInfo.PHASE.CHARGE;
        }
    }
}
