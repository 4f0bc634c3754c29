/*
 * Builds a DefaultCostDown skill whose cost info is FREE_COST_DOWN under key "0", applied when
 * IsSkillTrigger holds.
 */
namespace Battle.Skill_NA_0142
{
// 永遠
public class Eternity : DefaultCostDown
{
	private const int FREE_COST_DOWN = 3;
    private const int REST_NUM = 4;

    public Eternity() {}
	public static SkillBase Create()
	{
        Eternity skill = new Eternity();
        CardInfo.CostInfo cost_info = new CardInfo.CostInfo();
        cost_info.Set( "0", FREE_COST_DOWN );
        skill.SetParam( cost_info );
		return skill;
	}

    protected override bool IsSkillTrigger( StateInfo state_info, Player current_player, Player target_player )
    {
        // Counts the opponent's rested hero, non-selectable energy cards and rested characters.
        // For example, a rested hero, two such energy cards and one rested character make 4, which
        // meets REST_NUM.
        int rest_num = 0;
        if( target_player.HeroCard.IsState( CardInfo.STATE.REST    ) ) { rest_num++; }
        for( int i = 0; i < target_player.EnergyCard.Count; ++ i )
        {
            if( target_player.EnergyCard[i].IsSelectableEnergy() == false ) { rest_num++; }
        }
        for( int i = 0; i < target_player.CharacterCard.Count; i++ )
        {
            if( target_player.CharacterCard[i].IsState( CardInfo.STATE.REST ) ) { rest_num++; continue; }
        }
        return ( REST_NUM <= rest_num );
    }
}
}
