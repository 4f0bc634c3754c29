using System.Collections.Generic;
using System.Reflection;
using Battle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SkillTests
{
	// The build holds no master table, and ParameterBase reads its rows only from one, so the rows
	// are put in its table field.
	internal static void SetMaster<T>(T[] rows)
	{
		typeof(ParameterBase<T>).GetField("rows", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, rows);
	}

	static CardInfo MakeCard(int uid, string sys_id, Defines.PLAYER type, int player_id, CardInfo.POSITION position)
	{
		CardInfo card = new CardInfo();
		card.UID = uid;
		card.SysID = sys_id;
		card.Type = "2";
		card.Color = "1";
		card.Position = position;
		card.PlayerType = type;
		card.PlayerID = player_id;
		return card;
	}

	// プレハブのカード(表と裏の面、パワー・スキル・選択の板)に情報をのせる
	static Card MakeView(CardInfo info)
	{
		GameObject obj = new GameObject("Card");
		obj.SetActive(false);
		Card card = obj.AddComponent<Card>();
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
			typeof(Card).GetField(plate, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(card, plate_obj);
			if (plate == "m_PowerPlate") power.transform.SetParent(plate_obj.transform, false);
		}
		obj.SetActive(true);
		card.SetCard(info, null);
		return card;
	}

	static Deck MakeDeck(Defines.PLAYER type, int player_id, int first_uid, int card_num)
	{
		CardInfo[] hero = new CardInfo[] { MakeCard(first_uid, "0", type, player_id, CardInfo.POSITION.HERO) };
		hero[0].Type = "1";
		List<CardInfo> cards = new List<CardInfo>();
		for (int i = 0; i < card_num; ++i)
		{
			cards.Add(MakeCard(first_uid + 1 + i, "0", type, player_id, CardInfo.POSITION.DECK));
		}
		return new Deck(ref hero, ref cards);
	}

	// カード"6"のスキルはSkillListから作られ、アタック時のドローで山札最後の1枚を引くと山札切れになる
	[Fact]
	public void RegisteredDrawSkillOfACardDrawsItsLastDeckCardAndDecksOut()
	{
		StandInLoop.Reset();
		Setting.Instance.Clear();
		new GameObject("Cameras").AddComponent<CCameraControl>();
		new GameObject("BattleScene").AddComponent<BattleScene>();
		Field field = Field.Instance;
		// 山札の枚数表示(UIのプレハブが持つもの)
		field.m_DeckNumber[0] = new GameObject("DeckNumber").AddComponent<MenuText>();

		SetMaster(new[] { new M_card { id = "6", skill_id = "6", card_type_id = "2" } });
		SetMaster(new[] { new M_skill { id = "6", detail_text_id = "skill_6", time_1 = 1.5f, time_2 = 2.5f } });
		CardInfo card = MakeCard(50, "6", Defines.PLAYER.PLAY, 1, CardInfo.POSITION.CHARACTER);
		SkillList.CreateSkillList(ref card);

		Assert.Equal(2, card.SkillList.Count);
		SkillBase skill = card.SkillList[0];
		Assert.IsType<Battle.Skill_NA_0006.Automatic>(skill);
		Assert.IsType<Battle.Skill_NA_0006.AutomaticCounterBlocker>(card.SkillList[1]);
		Assert.Equal("skill_6_1", skill.TextLabel);
		Assert.Equal("skill_6_2", card.SkillList[1].TextLabel);
		Assert.Same(card, skill.Info);

		field.AddPlayer(new PlayerInfo(1, "player", 3, false), MakeDeck(Defines.PLAYER.PLAY, 1, 100, 1));
		field.AddPlayer(new PlayerInfo(2, "cpu", 0, true), MakeDeck(Defines.PLAYER.ENEMY_1, 2, 200, 3));
		Player me = field.GetPlayer(1);
		Player cpu = field.GetPlayer(2);
		me.AppendList(me.CharacterCard, card);

		StateInfo state = new StateInfo(0, 1, 2, new int[] { 1, 2 });
		PhaseMain phase = new PhaseMain();
		phase.SetInfo(null, null, state, 1, null);

		Assert.True(skill.Start(me, cpu, null));
		Assert.True(skill.IsRunning(me, cpu));
		Assert.Empty(me.HandCard);

		// 1回目の更新で引き、手札の移動を待つ
		Assert.False(skill.Update(phase, me, cpu));
		CardInfo drawn = Assert.Single(me.HandCard);
		Assert.Equal(CardInfo.POSITION.HAND, drawn.Position);
		Assert.Equal(101, drawn.UID);
		Assert.True(drawn.IsState(CardInfo.STATE.MOVE));
		Assert.Equal(0, me.Deck.GetRestNum(true));
		Assert.Empty(cpu.HandCard);
		Assert.Equal(3, cpu.Deck.GetRestNum(true));

		Assert.Equal(PhaseBase.COMMON_STATE.DECKOUT, phase.GetCommonState());
		Assert.Equal(2, state.WinPlayerID);
		Assert.False(field.m_DeckNumber[0].gameObject.activeSelf);

		// 移動中の間は効果に進まない
		Assert.False(skill.Update(phase, me, cpu));
		Assert.Single(me.HandCard);
	}

	// 起動中のまま次のターンになったカード"95"のスキルは、改めて条件を見てから使える
	[Fact]
	public void AnActivatedSkillLeftRunningIsCheckedAgainOnTheNextTurn()
	{
		StandInLoop.Reset();
		Setting.Instance.Clear();
		new GameObject("Cameras").AddComponent<CCameraControl>();
		new GameObject("BattleScene").AddComponent<BattleScene>();
		Field field = Field.Instance;
		field.AddPlayer(new PlayerInfo(1, "player", 3, false), MakeDeck(Defines.PLAYER.PLAY, 1, 100, 3));
		field.AddPlayer(new PlayerInfo(2, "cpu", 0, true), MakeDeck(Defines.PLAYER.ENEMY_1, 2, 200, 3));
		Player me = field.GetPlayer(1);
		Player cpu = field.GetPlayer(2);
		CardInfo card = MakeCard(60, "95", Defines.PLAYER.PLAY, 1, CardInfo.POSITION.CHARACTER);
		card.FeatureID = "フリーザ軍";
		card.ImageID = "95";
		SkillBase skill = Battle.Skill_NA_0095.Activated.Create();
		skill.Info = card;
		card.SkillList.Add(skill);
		me.AppendList(me.CharacterCard, card);
		MakeView(card);

		StateInfo state = new StateInfo(0, 1, 2, new int[] { 1, 2 });
		state.Phase = StateInfo.PHASE.MAIN;
		Assert.True(skill.BaseIsExecute(state, me, cpu));
		Assert.True(skill.Start(me, cpu, null));
		Assert.True(skill.IsRunning(me, cpu));

		// 相手のターンでは使えない
		state.ChangeNextPlayer();
		Assert.False(skill.BaseIsExecute(state, me, cpu));
		Assert.False(skill.IsReady);
		Assert.False(skill.IsRunning(me, cpu));

		// 自分のターンのメインフェイズでは使える
		state.ChangeNextPlayer();
		Assert.True(skill.BaseIsExecute(state, me, cpu));
		Assert.True(skill.IsReady);
	}

	// カード"171"の効果(パワーとクリティカル)は、ターンの途中でカードが場を離れるとどちらも消える
	[Fact]
	public void APowerAndCriticalSkillGoTogetherWhenTheCardLeavesMidTurn()
	{
		StandInLoop.Reset();
		Setting.Instance.Clear();
		new GameObject("Cameras").AddComponent<CCameraControl>();
		new GameObject("BattleScene").AddComponent<BattleScene>();
		// パワーアップの演出のプレハブ(シーンが持つもの)
		EffectManager effects = new GameObject("EffectManager").AddComponent<EffectManager>();
		GameObject upper = new GameObject("Skill_Upper_Field");
		upper.AddComponent<ParticleSystem>();
		typeof(EffectManager).GetField("Skill_Upper_Field", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(effects, upper);
		Field field = Field.Instance;
		// ライフの枚数表示とフェードの板(UIのプレハブが持つもの)
		field.m_FieldUI = new GameObject("FieldUI").AddComponent<FieldUI>();
		Text[] life_number = { new GameObject("Life0").AddComponent<Text>(), new GameObject("Life1").AddComponent<Text>() };
		life_number[0].text = life_number[1].text = "0";
		typeof(FieldUI).GetField("m_LifeNumber", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(field.m_FieldUI, life_number);
		Image fade = new GameObject("Fade").AddComponent<Image>();
		fade.gameObject.SetActive(false);
		typeof(FieldUI).GetField("m_FadePanelCommon", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(field.m_FieldUI, fade);
		field.AddPlayer(new PlayerInfo(1, "player", 3, false), MakeDeck(Defines.PLAYER.PLAY, 1, 100, 3));
		field.AddPlayer(new PlayerInfo(2, "cpu", 0, true), MakeDeck(Defines.PLAYER.ENEMY_1, 2, 200, 3));
		Player me = field.GetPlayer(1);
		Player cpu = field.GetPlayer(2);
		for (int i = 0; i < 2; ++i)
		{
			me.AppendList(me.LifeCard, MakeCard(70 + i, "0", Defines.PLAYER.PLAY, 1, CardInfo.POSITION.LIFE));
		}
		CardInfo card = MakeCard(60, "171", Defines.PLAYER.PLAY, 1, CardInfo.POSITION.CHARACTER);
		card.ImageID = "171";
		SkillBase skill = Battle.Skill_NA_0171.Activated.Create();
		skill.Info = card;
		card.SkillList.Add(skill);
		me.AppendList(me.CharacterCard, card);
		MakeView(card);

		StateInfo state = new StateInfo(0, 1, 2, new int[] { 1, 2 });
		state.Phase = StateInfo.PHASE.MAIN;
		PhaseMain phase = new PhaseMain();
		phase.SetInfo(null, null, state, 1, null);
		Assert.True(skill.BaseIsExecute(state, me, cpu));
		Assert.True(skill.Start(me, cpu, null));
		for (int i = 0; i < 10 && !skill.Update(phase, me, cpu); i++)
		{
			me.HandCard.ForEach(info => info.SetState(CardInfo.STATE.MOVE, false));
		}
		Assert.Equal(5000, card.UpPower);
		Assert.IsType<Battle.Skill_NA_0171.Critical>(card.SkillList[1]);

		// メインフェイズのうちに手札へ戻る
		card.SkillReset();
		Assert.Equal(0, card.UpPower);
		Assert.Same(skill, Assert.Single(card.SkillList));
	}

	// 固定デッキのカード"26"にはNAのスキルがなく、番号のスキル(Skill_0026)は付かない
	[Fact]
	public void ADeckCardWithoutAnNaSkillGetsNoSkills()
	{
		StandInLoop.Reset();
		SetMaster(new[] { new M_card { id = "26", skill_id = "26", card_type_id = "2" } });
		SetMaster(new[] { new M_skill { id = "26", detail_text_id = "skill_26" } });
		CardInfo card = MakeCard(51, "26", Defines.PLAYER.ENEMY_1, 2, CardInfo.POSITION.DECK);
		SkillList.CreateSkillList(ref card);
		Assert.Empty(card.SkillList);
	}

	// M_skillに行がないカードでも、スキルの作成は途中で止まらず、全部のスキルが付く
	[Fact]
	public void ACardWithoutASkillRowStillGetsItsSkills()
	{
		StandInLoop.Reset();
		SetMaster(new[] { new M_card { id = "6", skill_id = "6", card_type_id = "2" } });
		SetMaster(new M_skill[0]);
		CardInfo card = MakeCard(52, "6", Defines.PLAYER.PLAY, 1, CardInfo.POSITION.DECK);
		SkillList.CreateSkillList(ref card);

		Assert.Equal(2, card.SkillList.Count);
		Assert.Equal("_1", card.SkillList[0].TextLabel);
		Assert.Equal("_2", card.SkillList[1].TextLabel);
	}
}
