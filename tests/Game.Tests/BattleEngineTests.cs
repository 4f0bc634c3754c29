/*
 * Unit tests that drive the battle engine directly. They build cards, decks and players in code
 * instead of loading them from master data, then check zone moves, cost payment, attack targets,
 * CPU decisions, tutorial steps and the play log. The helpers MakeCard, MakeDeck, MakePlayer,
 * AddEnergy and MakeView build the shared objects. Tests that need a scene first call
 * StandInLoop.Reset and Setting.Instance.Clear, then add CCameraControl and BattleScene objects
 * before they read Field.Instance. Some tests run frames through StandInLoop so per-frame
 * components act. Others set private fields, nested types and methods through reflection to reach
 * an exact state.
 */
using System.Collections.Generic;
using System.Reflection;
using Battle;
using UnityEngine;
using Xunit;

public class BattleEngineTests
{
	// デッキのカード: コスト・色・パワーはマスタを通さずに持たせる
	static CardInfo MakeCard(int uid, Defines.PLAYER type, int player_id, string color, int power)
	{
		// UID, SysID and ImageID all come from uid, so a card's SysID is its uid as text unless a
		// test overwrites it, as the counter test does. Type starts as "2"; MakeDeck overwrites it
		// for heroes and one test sets "3".
		CardInfo card = new CardInfo();
		card.UID = uid;
		card.SysID = uid.ToString();
		card.ImageID = card.SysID;
		card.Type = "2";
		card.Color = color;
		card.Position = CardInfo.POSITION.DECK;
		card.PlayerType = type;
		card.PlayerID = player_id;
		// Power is added here instead of read from a master table; TwoPlayersDrawAndPlace later
		// reads it back through Power.
		card.AddUpPower(power);
		return card;
	}

	static Deck MakeDeck(Defines.PLAYER type, int player_id, int first_uid)
	{
		// Every hero card gets the same uid, first_uid; only the deck cards count up from it.
		CardInfo[] hero = new CardInfo[Defines.HERO_CARD_NUM];
		for (int i = 0; i < hero.Length; ++i)
		{
			hero[i] = MakeCard(first_uid, type, player_id, "1", 5000);
			hero[i].Type = "1";
			hero[i].Position = CardInfo.POSITION.HERO;
		}
		List<CardInfo> cards = new List<CardInfo>();
		for (int i = 0; i < Defines.DECK_NUM; ++i)
		{
			// Deck card i gets uid first_uid + 1 + i and power 1000 * (i + 1). With first_uid 100
			// the third card is uid 103 with power 3000.
			cards.Add(MakeCard(first_uid + 1 + i, type, player_id, "1", 1000 * (i + 1)));
		}
		// Both the hero array and the card list are passed by ref.
		return new Deck(ref hero, ref cards);
	}

	static Player MakePlayer(int id, bool is_ai)
	{
		// An AI player's cards are ENEMY_1 and a human's are PLAY. Uids start at id * 100, so
		// players 1 and 2 use ranges 100 apart.
		Defines.PLAYER type = is_ai ? Defines.PLAYER.ENEMY_1 : Defines.PLAYER.PLAY;
		return new Player(new PlayerInfo(id, "P" + id, 0, is_ai), MakeDeck(type, id, id * 100), new AreaInfo());
	}

	static CardInfo AddEnergy(Player player, string color, bool rest = false)
	{
		// Uids run 900, 901, … as the energy list grows. The card takes its owner's type and id
		// and has no power.
		CardInfo card = MakeCard(900 + player.EnergyCard.Count, player.IsType(), player.Info.ID, color, 0);
		// A rested energy card can't pay a cost; the cost test relies on this.
		card.SetState(CardInfo.STATE.REST, rest);
		player.AppendList(player.EnergyCard, card);
		return card;
	}

	[Fact]
	public void TwoPlayersDrawAndPlaceACardWhosePowerIsCounted()
	{
		// Clearing the loop and the settings stops state left by an earlier test from reaching
		// this one.
		StandInLoop.Reset();
		Setting.Instance.Clear();
		// The scene holds the camera control; BattleScene.Awake makes the play log and the field
		new GameObject("Cameras").AddComponent<CCameraControl>();
		new GameObject("BattleScene").AddComponent<BattleScene>();
		Field field = Field.Instance;
		Assert.NotNull(field);

		field.AddPlayer(new PlayerInfo(1, "player", 3, false), MakeDeck(Defines.PLAYER.PLAY, 1, 100));
		field.AddPlayer(new PlayerInfo(2, "cpu", 0, true), MakeDeck(Defines.PLAYER.ENEMY_1, 2, 200));
		// 同じIDは二度登録しない
		field.AddPlayer(new PlayerInfo(1, "again", 0, false), MakeDeck(Defines.PLAYER.PLAY, 1, 300));
		// The third AddPlayer reuses id 1, so the count stays 2.
		Assert.Equal(2, field.GetPlayer().Count);

		Player me = field.GetPlayer(1);
		Player cpu = field.GetPlayer(2);
		Assert.Equal(Defines.PLAYER.PLAY, me.IsType());
		Assert.True(me.IsOperationPlayer());
		Assert.True(cpu.IsAI());

		// 初手の6枚を引く
		Assert.Equal(Defines.FIRST_DRWA_NUM, me.Deck.Draw(me.HandCard, Defines.FIRST_DRWA_NUM));
		Assert.Equal(Defines.FIRST_DRWA_NUM, cpu.Deck.Draw(cpu.HandCard, Defines.FIRST_DRWA_NUM));
		// Six cards drawn leaves DECK_NUM - 6 in the deck, as counted by GetRestNum(true).
		Assert.Equal(Defines.DECK_NUM - Defines.FIRST_DRWA_NUM, me.Deck.GetRestNum(true));
		Assert.All(me.HandCard, card => Assert.Equal(CardInfo.POSITION.HAND, card.Position));

		// 手札の3枚目(パワー3000)をバトルエリアへ
		CardInfo placed = me.HandCard[2];
		// Position is changed before the two list calls. The asserts expect AppendList to return 0
		// (the character list was empty) and TrimList to leave 5 cards in hand.
		placed.Position = CardInfo.POSITION.CHARACTER;
		int before = me.AppendList(me.CharacterCard, me.HandCard, CardInfo.POSITION.CHARACTER);
		int hand = me.TrimList(me.HandCard, CardInfo.POSITION.HAND);

		Assert.Equal(0, before);
		Assert.Equal(Defines.FIRST_DRWA_NUM - 1, hand);
		Assert.Same(placed, me.FindCard(CardInfo.POSITION.CHARACTER, 0));
		Assert.Equal(1, me.GetCharacterCardCount());
		// After the trim the card now third in hand has PosIndex 2, so the remaining hand is
		// renumbered.
		Assert.Equal(2, me.HandCard[2].PosIndex);
		Assert.Equal(3000, me.CharacterCard[0].Power);
		Assert.Empty(cpu.CharacterCard);
	}

	// プレハブのカード: 表と裏の面、パワー・スキル・選択の板
	internal static T MakeView<T>() where T : Card
	{
		GameObject obj = new GameObject(typeof(T).Name);
		// The object stays inactive while the faces and plates are attached. In Unity a
		// component's start-up waits for activation, so it sees them set when SetActive(true)
		// runs.
		obj.SetActive(false);
		T card = obj.AddComponent<T>();
		card.m_Front = new GameObject("Front");
		card.m_Back = new GameObject("Back");
		card.m_Front.AddComponent<MeshRenderer>().material = new Material((Shader)null);
		card.m_Back.AddComponent<MeshRenderer>().material = new Material((Shader)null);
		GameObject power = new GameObject("PowerText");
		power.AddComponent<TextMesh>();
		power.AddComponent<MeshRenderer>();
		power.AddComponent<MenuText>();
		foreach (string plate in new[] { "m_PowerPlate", "m_SkillPlate", "m_SelectPlate" })
		{
			GameObject plate_obj = new GameObject(plate);
			// The plates are private fields of Card and are set by name through reflection. The
			// power text is parented under the power plate without keeping its world position.
			typeof(Card).GetField(plate, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(card, plate_obj);
			if (plate == "m_PowerPlate") power.transform.SetParent(plate_obj.transform, false);
		}
		obj.SetActive(true);
		return card;
	}

	// 進化した姿で始まるチュートリアルのように: ヒーローは進化した姿になり、カードがその姿のMOVEを外す
	[Fact]
	public void AnEvolvedHeroIsTheEvolvedFormThatItsCardMoves()
	{
		StandInLoop.Reset();
		Setting.Instance.Clear();
		new GameObject("MainCamera").AddComponent<Camera>();
		new GameObject("Cameras").AddComponent<CCameraControl>();
		new GameObject("BattleScene").AddComponent<BattleScene>();
		Field field = Field.Instance;
		field.AddPlayer(new PlayerInfo(2, "cpu", 0, true), MakeDeck(Defines.PLAYER.ENEMY_1, 2, 200));
		// The hero view's set-up reads the player roots, so they must exist before SetHeroCard.
		field.m_PlayerRoot = new[] { new GameObject("Player_0"), new GameObject("Player_1") };
		Player cpu = field.GetPlayer(2);
		CardInfo[] hero = cpu.Deck.GetHero();
		HeroCard card = MakeView<HeroCard>();
		card.SetHeroCard(hero);

		cpu.SetEvert(CardInfo.STATE.EVOLUTION, true);
		cpu.HeroCard.SetState(CardInfo.STATE.MOVE, true);
		// After EVOLUTION is set, the player's hero card is expected to be the second entry of the
		// deck's hero array.
		Assert.Same(hero[1], cpu.HeroCard);
		Assert.True(card.IsEvolution());
		// 進化の演出はカードの姿のCONTROLを外す
		Assert.Same(cpu.HeroCard, card.Info);

		// Sixty frames let the view's per-frame code run; after them the hero card must no longer
		// have MOVE.
		StandInLoop.Frames(60);
		Assert.False(cpu.HeroCard.IsState(CardInfo.STATE.MOVE));
	}

	// 返答したカウンターのカードを見せる
	class CounterFlow : PhaseBase.CounterSkillFlow
	{
		/// <summary>
		/// These properties expose the flow's protected state and chosen card for the asserts.
		/// </summary>
		public STATE State { get { return m_State; } }
		public CardInfo Selected { get { return m_SelectCardInfo; } }
	}

	// ミッション1のCPUは、相手が場に出した"50"にカード"123"のカウンターを使い、カウンターの流れはそれを使うと読む
	[Fact]
	public void TheMission1CpusCounterOnPlacementIsTakenAsUsed()
	{
		StandInLoop.Reset();
		Setting.Instance.Clear();
		Setting.Instance.m_IsTutorial = true;
		Setting.Instance.m_TutorialStage = TutorialApplication.TutorialStage.Additional_Mission1;
		new GameObject("MainCamera").AddComponent<Camera>();
		new GameObject("Cameras").AddComponent<CCameraControl>();
		new GameObject("BattleScene").AddComponent<BattleScene>();
		Field field = Field.Instance;
		field.AddPlayer(new PlayerInfo(1, "player", 0, false), MakeDeck(Defines.PLAYER.PLAY, 1, 100));
		field.AddPlayer(new PlayerInfo(2, "cpu", 0, true), MakeDeck(Defines.PLAYER.ENEMY_1, 2, 200));
		Player me = field.GetPlayer(1);
		Player cpu = field.GetPlayer(2);
		// The play log must know the operating player, or it can't tell the CPU's entries from the
		// player's.
		PlayLog.Instance.SetPlayPlayer(me);
		CardInfo[] hero = cpu.Deck.GetHero();
		hero[0].FeatureID = "フリーザ軍";
		MakeView<HeroCard>().SetHeroCard(hero);

		CardInfo placed = MakeCard(150, Defines.PLAYER.PLAY, 1, "1", 1000);
		placed.SysID = "50";
		me.AppendList(me.CharacterCard, placed);
		CardInfo counter = MakeCard(250, Defines.PLAYER.ENEMY_1, 2, "1", 0);
		counter.SysID = "123";
		counter.Position = CardInfo.POSITION.HAND;
		counter.SkillList.Add(Battle.Skill_NA_0123.CounterPlace.Create());
		// The skill's Info points back to its card; the skill tests set this the same way.
		counter.SkillList[0].Info = counter;
		cpu.AppendList(cpu.HandCard, counter);
		Card view = MakeView<Card>();
		view.SetCard(counter, null);
		// The hand card gets a view and is registered in m_CardList, so the flow can find it as a
		// card on the field.
		field.m_CardList.Add(view);

		StateInfo state = new StateInfo(0, 1, 2, new int[] { 1, 2 });
		SkillFlow skill_flow = new SkillFlow();
		// CheckSkill runs on this SkillFlow before the counter flow is started with it.
		skill_flow.CheckSkill(state, me, cpu);
		field.m_ThinkingRoutineManager = new GameObject("AI").AddComponent<ThinkingRoutineManager>();
		field.m_ThinkingRoutineManager.Init(state);
		field.m_ThinkingRoutineManager.AddThinkingRoutine(cpu, me, true);

		CounterFlow flow = new CounterFlow();
		flow.Start(new PhaseMain(), skill_flow, state, DefaultCounterBase.COUNTER_TYPE.APPEAR, me, cpu);
		// チェックしてCPUのログを待ち、使うなら支払いへ(使わないなら終了へ)
		for (int i = 0; i < 300 && flow.State <= PhaseBase.CounterSkillFlow.STATE.LOG_WAIT; i++)
		{
			flow.Update(false);
			StandInLoop.Frame();
		}
		Assert.Equal(PhaseBase.CounterSkillFlow.STATE.PAY_COST, flow.State);
		Assert.Same(counter, flow.Selected);
	}

	// バレットに出た手札の空きが詰められないまま、手札の最後の1枚をエクストラで使っても、そのスキルは発動の一覧に入る
	[Fact]
	public void AnExtraCardPlayedPastAGapInTheHandHasItsSkillChecked()
	{
		Field field = SkillTests.MakeField(1, out Player me, out Player cpu);
		CardInfo extra = MakeCard(152, Defines.PLAYER.PLAY, 1, "1", 0);
		extra.Type = "3";
		extra.SkillList.Add(Battle.Skill_NA_0062.ExtraActivated.Create());
		extra.SkillList[0].Info = extra;
		foreach (CardInfo card in new[] { MakeCard(150, Defines.PLAYER.PLAY, 1, "1", 0), MakeCard(151, Defines.PLAYER.PLAY, 1, "1", 0), extra })
		{
			me.AppendList(me.HandCard, card);
			Card view = MakeView<Card>();
			view.SetCard(card, null);
			field.m_CardList.Add(view);
		}

		// 1枚目はバレットへ(手札から外すだけ)、3枚目はエクストラへ(残りの手札は詰める)
		me.HandCard[0].Position = CardInfo.POSITION.BULLET;
		me.HandCard.RemoveAt(0);
		extra.Position = CardInfo.POSITION.EXTRA;
		me.TrimList(me.HandCard, CardInfo.POSITION.HAND);
		// After the trim the extra card still has PosIndex 2, past the end of the one-card hand
		// left. CheckSkill must still return true for it.
		Assert.Equal(2, extra.PosIndex);

		StateInfo state = new StateInfo(0, 1, 2, new int[] { 1, 2 });
		state.Phase = StateInfo.PHASE.MAIN;
		Assert.True(new SkillFlow().CheckSkill(state, me, cpu));
	}

	// カード"129"のアップグレードは演出が終わると待機に戻り、同じカードでもう一度アップグレードできる
	[Fact]
	public void AnUpgradeSkillCanStartAgainAfterItsEffect()
	{
		StandInLoop.Reset();
		Setting.Instance.Clear();
		new GameObject("MainCamera").AddComponent<Camera>();
		new GameObject("Cameras").AddComponent<CCameraControl>();
		new GameObject("BattleScene").AddComponent<BattleScene>();
		Field.Instance.m_PlayerRoot = new[] { new GameObject("Player_0"), new GameObject("Player_1") };
		// アップグレードのオーラのプレハブ(シーンが持つもの)
		EffectManager effects = new GameObject("EffectManager").AddComponent<EffectManager>();
		GameObject aura = new GameObject("Aura_Upgrade");
		aura.AddComponent<ParticleSystem>();
		typeof(EffectManager).GetField("Aura_Upgrade", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(effects, aura);
		Player me = MakePlayer(1, false);
		Player cpu = MakePlayer(2, true);
		CardInfo target = MakeCard(1, Defines.PLAYER.PLAY, 1, "1", 3000);
		me.AppendList(me.CharacterCard, target);
		CardInfo upgrade = MakeCard(2, Defines.PLAYER.PLAY, 1, "1", 6000);
		me.AppendList(me.HandCard, upgrade);
		DefaultUpgrade skill = (DefaultUpgrade)Battle.Skill_NA_0129.Upgrade.Create();
		skill.Info = upgrade;
		upgrade.SkillList.Add(skill);
		MakeView<Card>().SetCard(upgrade, null);
		MakeView<Card>().SetCard(target, null);
		// TargetCard is the view that SetCard gave the target, not its CardInfo.
		skill.TargetCard = target.Card;

		Assert.True(skill.Start(me, cpu, null));
		// カードの移動が終わると演出も終わる
		for (int i = 0; i < 10 && !skill.Update(null, me, cpu); i++) upgrade.SetState(CardInfo.STATE.MOVE, false);
		// The upgrade card now stands in slot 0, where the target was.
		Assert.Same(upgrade, me.CharacterCard[0]);
		Assert.False(skill.IsRunning(me, cpu));
		// A second Start must succeed once the first has ended.
		Assert.True(skill.Start(me, cpu, null));
	}

	[Fact]
	public void CostIsPayableOnlyWithEnoughSelectableEnergyOfTheColours()
	{
		Player player = MakePlayer(1, false);
		// コスト3、うち赤2
		CardInfo card = MakeCard(1, Defines.PLAYER.PLAY, 1, "1", 0);
		card.Cost = 3;
		card.CostColor.Set("0", 3);
		card.CostColor.Set("1", 2);
		card.ComboCost = 3;

		// Energy "2" and "1" give one "1" toward the two the cost needs, so the check fails.
		AddEnergy(player, "2");
		AddEnergy(player, "1");
		Assert.False(player.IsOKPayCost(card));

		// 休息中のエネルギーは払えない
		CardInfo rested = AddEnergy(player, "1", true);
		Assert.False(player.IsOKPayCost(card));
		// The rested card is not counted: three energy cards, two selectable. ComboCost 3 fails
		// too.
		Assert.Equal(2, player.GetSelectableEnergyCount());
		Assert.False(player.IsOKPayComboCost(card));

		// 多色は赤の代わりになる
		AddEnergy(player, "5");
		Assert.True(player.IsOKPayCost(card));
		Assert.True(player.IsOKPayComboCost(card));
		// The list holds indexes into EnergyCard, colour part first: index 1 ("1"), then index 3
		// ("5") in place of a second "1", then index 0 ("2") for the rest.
		Assert.Equal(new List<int> { 1, 3, 0 }, player.GetPayCostCardList(player.EnergyCard, card));

		rested.SetState(CardInfo.STATE.REST, false);
		// Once index 2 is free, the plain "1" is chosen before the "5".
		Assert.Equal(new List<int> { 1, 2, 0 }, player.GetPayCostCardList(player.EnergyCard, card));

		// スキルのコストは"0"が色の上乗せ
		CardInfo.CostInfo skill_cost = new CardInfo.CostInfo();
		skill_cost.Set("4", 1);
		// No energy card is colour "4", so no list can be built and the result is empty.
		Assert.Empty(player.GetPayCostCardList(player.EnergyCard, skill_cost, true));
		skill_cost.Set("4", 0);
		skill_cost.Set("1", 1);
		skill_cost.Set("0", 3);
		// A colour part of 1 plus 3 added by "0" makes 4 cards, all of the energy.
		Assert.Equal(4, player.GetPayCostCardList(player.EnergyCard, skill_cost, true).Count);
	}

	[Fact]
	public void OnlyRestingCharactersAndDefendersMayBeAttacked()
	{
		Player attacker = MakePlayer(1, false);
		Player defender = MakePlayer(2, true);
		CardInfo attack_card = MakeCard(1, Defines.PLAYER.PLAY, 1, "1", 3000);
		attacker.AppendList(attacker.CharacterCard, attack_card);
		CardInfo target = MakeCard(2, Defines.PLAYER.ENEMY_1, 2, "1", 2000);
		defender.AppendList(defender.CharacterCard, target);

		// 起きているキャラは攻撃できない
		Assert.False(target.IsAbleAttackTarget(attacker, defender, attack_card));
		target.SetState(CardInfo.STATE.REST, true);
		Assert.True(target.IsAbleAttackTarget(attacker, defender, attack_card));
		Assert.True(defender.HeroCard.IsAbleAttackTarget(attacker, defender, attack_card));

		// 防衛キャラがいるときはそれだけ
		defender.IsDeffensePlace = true;
		Assert.False(defender.HeroCard.IsAbleAttackTarget(attacker, defender, attack_card));
		target.SetState(CardInfo.STATE.DEFFENCE, true);
		Assert.True(target.IsAbleAttackTarget(attacker, defender, attack_card));

		// キャラの攻撃が無効
		attacker.IsCharacterAttackInvalid = true;
		// Blocking character attacks turns the same target down, even though it rests and defends.
		Assert.False(target.IsAbleAttackTarget(attacker, defender, attack_card));
		attacker.IsCharacterAttackInvalid = false;

		// 休息したカードは攻撃できない
		attack_card.SetState(CardInfo.STATE.REST, true);
		Assert.False(target.IsAbleAttackTarget(attacker, defender, attack_card));
	}

	// カード"27"の永続スキル: パワーの境界(15000)は攻撃するカードのもので、それより弱いキャラは攻撃できる
	[Fact]
	public void TheNonAttackPowerBorderIsTheAttackersOwn()
	{
		Player attacker = MakePlayer(1, false);
		Player defender = MakePlayer(2, true);
		CardInfo attack_card = MakeCard(1, Defines.PLAYER.PLAY, 1, "1", 3000);
		attacker.AppendList(attacker.CharacterCard, attack_card);
		SkillBase skill = Battle.Skill_NA_0027.Eternity.Create();
		skill.Info = attack_card;
		// The skill's Update returns true here, with no state info given.
		Assert.True(skill.Update(null, attacker, defender));

		CardInfo weak = MakeCard(2, Defines.PLAYER.ENEMY_1, 2, "1", 5000);
		CardInfo strong = MakeCard(3, Defines.PLAYER.ENEMY_1, 2, "1", 15000);
		foreach (CardInfo target in new[] { weak, strong })
		{
			// -1 is set on both targets so only the attacker's skill sets a border.
			target.NonAttackPowerBorder = -1;	// スキルのないカードの値
			target.SetState(CardInfo.STATE.REST, true);
			defender.AppendList(defender.CharacterCard, target);
		}
		Assert.True(weak.IsAbleAttackTarget(attacker, defender, attack_card));
		// 5000 is below the 15000 border and can be attacked. 15000, equal to it, can't, so a
		// power at the border counts as too strong.
		Assert.False(strong.IsAbleAttackTarget(attacker, defender, attack_card));
	}

	// 制圧されたキャラはバレットにできない(CPUのバレット選び)
	[Fact]
	public void APressuredCharacterIsNoBullet()
	{
		Player cpu = MakePlayer(2, true);
		CardInfo card = MakeCard(1, Defines.PLAYER.ENEMY_1, 2, "1", 5000);
		cpu.AppendList(cpu.CharacterCard, card);
		// With no state and no other player given, a resting-free character on the field can be a
		// bullet until PRESSURE is set.
		Assert.True(card.IsPossibleBullet(cpu, null, null));

		card.SetState(CardInfo.STATE.PRESSURE, true);
		Assert.False(card.IsPossibleBullet(cpu, null, null));
	}

	// ミッションのCPUは、手札のバレット1枚では足りず2枚で足りるとき、小さい方と大きい方の2枚とも使う
	[Fact]
	public void TheMissionCpuPlansBothBulletsThatTogetherAreEnough()
	{
		StandInLoop.Reset();
		Player cpu = MakePlayer(2, true);
		CardInfo low = MakeCard(1, Defines.PLAYER.ENEMY_1, 2, "1", 5000);
		CardInfo high = MakeCard(2, Defines.PLAYER.ENEMY_1, 2, "1", 10000);
		cpu.AppendList(cpu.HandCard, low);
		cpu.AppendList(cpu.HandCard, high);
		ThinkingRoutineMission routine = new GameObject("AI").AddComponent<ThinkingRoutineMission>();
		// m_AIPlayer is private to the base routine, so the CPU is set through reflection;
		// AttackPlan is a private nested type made with its parameterless constructor.
		typeof(ThinkingRoutineBase).GetField("m_AIPlayer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(routine, cpu);
		// メインのアタック計画と同じく、計画を渡して足りないパワー12000を埋める
		object plan = System.Activator.CreateInstance(typeof(ThinkingRoutineMission).GetNestedType("AttackPlan", BindingFlags.NonPublic));
		MethodInfo use_bullet = typeof(ThinkingRoutineMission).GetMethod("IsUseBulletBreak", BindingFlags.NonPublic | BindingFlags.Instance);

		// Needing 12000: 5000 or 10000 alone falls short, together they make 15000, so both must
		// be marked USE_BULLET.
		Assert.True((bool)use_bullet.Invoke(routine, new object[] { 12000, plan, 0 }));
		Assert.True(low.IsState(CardInfo.STATE.USE_BULLET));
		Assert.True(high.IsState(CardInfo.STATE.USE_BULLET));
	}

	// 中級1Aのチュートリアル: CPUが予定どおり最初のバレットを撃っても、ダイアログ4はその場面まで待つ
	[Fact]
	public void TheIntermediate1ACpusScriptedBulletKeepsTheLaterDialogs()
	{
		StandInLoop.Reset();
		Setting.Instance.Clear();
		Setting.Instance.m_IsTutorial = true;
		Setting.Instance.m_TutorialStage = TutorialApplication.TutorialStage.Intermediate1;
		new GameObject("Camera").AddComponent<CCameraControl>();
		GameObject scene_obj = new GameObject("BattleScene");
		// The scene object is inactive before BattleScene is added, so that component's start-up
		// does not run. The Field is built directly with an empty MissionData instead.
		scene_obj.SetActive(false);
		Field field = new Field(scene_obj.AddComponent<BattleScene>(), new MissionData());
		field.AddPlayer(new PlayerInfo(1, "player", 0, false), MakeDeck(Defines.PLAYER.PLAY, 1, 100));
		field.AddPlayer(new PlayerInfo(2, "cpu", 0, true), MakeDeck(Defines.PLAYER.ENEMY_1, 2, 200));
		Player me = field.GetPlayer(1);
		Player cpu = field.GetPlayer(2);
		// バトルフェイズのバレット待ち(19)
		StateInfo state = new StateInfo(0, 1, 2, new int[] { 1, 2 });
		state.Phase = StateInfo.PHASE.BATTLE;
		PhaseBattle battle = new PhaseBattle();
		// The phase state, the field's state info and the BATTLE slot of the phase array are
		// private, so reflection puts the battle in its bullet-waiting step.
		typeof(PhaseBattle).GetField("m_State", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(battle, PhaseBattle.STATE.BULLET_WAITING);
		typeof(Field).GetField("m_StateInfo", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(field, state);
		((PhaseBase[])typeof(Field).GetField("m_PhaseArray", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(field))[(int)StateInfo.PHASE.BATTLE] = battle;
		ThinkingRoutineManager manager = new GameObject("AI").AddComponent<ThinkingRoutineManager>();
		manager.Init(state);
		manager.AddThinkingRoutine(cpu, me, true);
		// 1ターン目のBULLET_1まで進んだところ
		System.Type routine = typeof(ThinkingRoutineTutorial_Intermediate1A);
		// The turn and step are static, so they keep their values between tests; this test sets
		// both before it uses them.
		FieldInfo turn = routine.GetField("s_MainTurn", BindingFlags.NonPublic | BindingFlags.Static);
		FieldInfo step = routine.GetField("s_MainStep", BindingFlags.NonPublic | BindingFlags.Static);
		System.Type steps = routine.GetNestedType("TURN1_STEP", BindingFlags.NonPublic);
		turn.SetValue(null, System.Enum.Parse(turn.FieldType, "TURN1"));
		step.SetValue(null, (int)System.Enum.Parse(steps, "BULLET_1"));

		PlayLogInfo log = null;
		// ThinkingBullet returns null until the CPU decides, so frames run until a log appears, at
		// most 300.
		for (int i = 0; i < 300 && log == null; i++)
		{
			log = manager.ThinkingBullet(cpu, null);
			StandInLoop.Frame();
		}
		Assert.Equal(PlayLogInfo.TYPE.BATTLE_BULLET, log.LogType);

		// TUTORIAL_4はバトルのバレット待ちまで飛ばさずに待つ
		int tutorial_4 = (int)System.Enum.Parse(steps, "TUTORIAL_4");
		step.SetValue(null, tutorial_4);
		// At TUTORIAL_4 the dialog set-up for the main phase must return false and leave the step
		// as it was.
		Assert.False(manager.SetUpCommonTutorialDialog(cpu, StateInfo.PHASE.MAIN, 0));
		Assert.Equal(tutorial_4, step.GetValue(null));
	}

	[Fact]
	public void ABrokenCardLeavesItsZoneForTheDropZone()
	{
		Player player = MakePlayer(1, false);
		player.Deck.Draw(player.HandCard, 3);
		for (int i = 0; i < 3; ++i)
		{
			// The three drawn cards are added to the character list one by one, and the hand is
			// trimmed afterwards.
			player.AppendList(player.CharacterCard, player.HandCard[i]);
		}
		player.TrimList(player.HandCard, CardInfo.POSITION.HAND);
		CardInfo broken = player.CharacterCard[1];
		broken.SetState(CardInfo.STATE.REST, true);

		// The asserts expect the broken card to leave the characters, the rest renumbered 0 and 1,
		// and the card to lie alone in DropCard at DROP, with REST cleared and MOVE set.
		player.ToMoveCardBreak(broken);

		Assert.Empty(player.HandCard);
		Assert.Equal(2, player.CharacterCard.Count);
		Assert.DoesNotContain(broken, player.CharacterCard);
		Assert.Equal(new[] { 0, 1 }, player.CharacterCard.ConvertAll(card => card.PosIndex));
		Assert.Same(broken, Assert.Single(player.DropCard));
		Assert.Equal(CardInfo.POSITION.DROP, broken.Position);
		Assert.False(broken.IsState(CardInfo.STATE.REST));
		Assert.True(broken.IsState(CardInfo.STATE.MOVE));

		// 払ったエネルギーをドロップへ
		CardInfo paid = AddEnergy(player, "1");
		AddEnergy(player, "2");
		paid.Position = CardInfo.POSITION.DROP;
		// The return is 1 because DropCard already held the broken card, just as the first test
		// got 0 for an empty list. TrimList leaves one energy card, renumbered to 0.
		Assert.Equal(1, player.AppendList(player.DropCard, player.EnergyCard, CardInfo.POSITION.DROP));
		Assert.Equal(1, player.TrimList(player.EnergyCard, CardInfo.POSITION.ENERGY));
		Assert.Equal(2, player.DropCard.Count);
		Assert.Equal(0, player.EnergyCard[0].PosIndex);
	}

	[Fact]
	public void PlayLogHandsOnOnlyTheOtherSidesEntries()
	{
		// A fresh log instance keeps entries from other tests out of GetLog and GetLogList.
		PlayLog.CreateInstance();
		Player me = MakePlayer(1, false);
		PlayLog.Instance.SetPlayPlayer(me);

		StateInfo state = new StateInfo(0, 1, 2, new int[] { 1, 2 });
		PlayLogInfo mine = new PlayLogInfo(state);
		mine.LogType = PlayLogInfo.TYPE.MAIN_END;
		PlayLogInfo cpu = new PlayLogInfo(state);
		cpu.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
		cpu.LogStateInfo.PlayPlayerID = 2;
		cpu.SetFlag(3);

		PlayLog.Instance.AddLog(mine);
		PlayLog.Instance.AddLog(cpu);

		Assert.True(PlayLog.Instance.IsPlayPlayerLog(mine));
		// Changing the second log's LogStateInfo left state at 1, so each log is expected to hold
		// its own state info.
		Assert.Equal(1, state.PlayPlayerID);
		PlayLogInfo got = PlayLog.Instance.GetLog();
		// GetLog skips the operating player's entry and returns the CPU's one. The next call finds
		// nothing, but the full list still holds both.
		Assert.Same(cpu, got);
		Assert.True(got.IsFlag(3));
		Assert.Null(PlayLog.Instance.GetLog());
		Assert.Equal(2, PlayLog.Instance.GetLogList().Count);
	}
}
