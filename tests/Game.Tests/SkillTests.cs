/*
 * Runs battle skills against a scene put together by hand. Cards and decks come from MakeCard and
 * MakeDeck, and the two players from MakeField. The prefab parts that skills touch (effects, the
 * battle UI, card views, number displays) are created empty and written into private fields by
 * reflection. Master rows go straight into ParameterBase's static rows field through SetMaster,
 * which the other test classes also call. A typical test builds a StateInfo and a PhaseMain, calls
 * the skill's BaseIsExecute and Start, then steps Update, clearing cards' MOVE state wherever the
 * skill waits for a move to finish.
 */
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
		// Each row type has its own closed generic ParameterBase<T> with its own static rows
		// field, so setting M_card rows and then M_skill rows leaves both tables filled; a later
		// call for the same type replaces that whole array.
		typeof(ParameterBase<T>).GetField("rows", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, rows);
	}

	static CardInfo MakeCard(int uid, string sys_id, Defines.PLAYER type, int player_id, CardInfo.POSITION position)
	{
		// Every card starts as type "2" and colour "1"; MakeDeck changes its leader's type to "1".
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

	static Deck MakeDeck(Defines.PLAYER type, int player_id, int first_uid, int card_num)
	{
		// The leader takes first_uid and the deck cards take the uids after it, so MakeDeck(PLAY,
		// 1, 100, 1) gives leader 100 and one deck card 101, the uid the draw test expects to find
		// in hand.
		CardInfo[] hero = new CardInfo[] { MakeCard(first_uid, "0", type, player_id, CardInfo.POSITION.HERO) };
		hero[0].Type = "1";
		List<CardInfo> cards = new List<CardInfo>();
		for (int i = 0; i < card_num; ++i)
		{
			cards.Add(MakeCard(first_uid + 1 + i, "0", type, player_id, CardInfo.POSITION.DECK));
		}
		return new Deck(ref hero, ref cards);
	}

	// プレハブのカード(BattleEngineTestsのもの)に情報をのせる
	static Card MakeView(CardInfo info)
	{
		Card card = BattleEngineTests.MakeView<Card>();
		info.ImageID = info.SysID;
		card.SetCard(info, null);
		return card;
	}

	// エフェクトのプレハブ(シーンのEffectManagerが持つもの)
	static void AddEffects()
	{
		EffectManager effects = new GameObject("Effect").AddComponent<EffectManager>();
		// Every non-public GameObject field of EffectManager gets its own new object carrying a
		// ParticleSystem, so any effect a skill plays has a non-null prefab.
		foreach (FieldInfo prefab in typeof(EffectManager).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
		{
			if (prefab.FieldType == typeof(GameObject)) prefab.SetValue(effects, new GameObject(prefab.Name).AddComponent<ParticleSystem>().gameObject);
		}
	}

	// バトルUIのプレハブが持つ部品: 確認ウィンドウと2択ボタン、次へボタン、フェード(Initはプレハブを読むので通さない)
	static FieldUI AddFieldUI()
	{
		GameObject root = new GameObject("FieldUI");
		// The object is deactivated before AddComponent so that FieldUI's Awake does not run
		// before its parts are filled in.
		root.SetActive(false);
		FieldUI ui = root.AddComponent<FieldUI>();
		// Non-public GameObject fields get bare objects, and Image or BattleEventButton fields get
		// a new object with that component; fields of any other type stay as they are unless a
		// test fills them below.
		foreach (FieldInfo part in typeof(FieldUI).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
		{
			if (part.FieldType == typeof(GameObject)) part.SetValue(ui, new GameObject(part.Name));
			else if (part.FieldType == typeof(Image) || part.FieldType == typeof(BattleEventButton)) part.SetValue(ui, new GameObject(part.Name).AddComponent(part.FieldType));
		}
		// The m_NextTextObject array is read from the component and its slots are replaced in
		// place, each with an object that carries an Image.
		GameObject[] labels = (GameObject[])typeof(FieldUI).GetField("m_NextTextObject", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ui);
		for (int i = 0; i < labels.Length; ++i) labels[i] = new GameObject("Label").AddComponent<Image>().gameObject;
		CanvasTextWindow text = new GameObject("ConfirmText").AddComponent<CanvasTextWindow>();
		text.m_BgRect = text.gameObject.AddComponent<RectTransform>();
		Text label = new GameObject("Text").AddComponent<Text>();
		typeof(CanvasTextWindow).GetField("m_Text", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(text, label);
		typeof(CanvasTextWindow).GetField("m_TextRect", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(text, label.gameObject.AddComponent<RectTransform>());
		typeof(FieldUI).GetField("m_ConfirmText", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ui, text);
		// The UI is stored on Field.Instance for code that goes through the field, and it is also
		// returned so tests can reach its private callbacks.
		Field.Instance.m_FieldUI = ui;
		return ui;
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

		// Card "6" points at skill row "6", whose detail_text_id "skill_6" becomes the labels
		// "skill_6_1" and "skill_6_2" of the two skills built for the card.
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

		// The player's deck holds exactly one card (uid 101) and the cpu's holds three (201 to
		// 203), so one draw empties only the player's deck.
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

	static MenuText MakeNumber(string name)
	{
		// MenuText sits on a TextMesh here, like the deck counter in the battle UI.
		GameObject obj = new GameObject(name);
		obj.AddComponent<TextMesh>();
		return obj.AddComponent<MenuText>();
	}

	/// <summary>
	/// Rebuilds the battle scene and seats player 1 (deck uids from 101) and cpu 2 (from 201) with
	/// deck_num cards each, plus deck and drop counters and two player roots; it is internal so
	/// other test classes can call it.
	/// </summary>
	internal static Field MakeField(int deck_num, out Player me, out Player cpu)
	{
		StandInLoop.Reset();
		Setting.Instance.Clear();
		new GameObject("Cameras").AddComponent<CCameraControl>();
		new GameObject("BattleScene").AddComponent<BattleScene>();
		Field field = Field.Instance;
		field.m_DeckNumber[0] = MakeNumber("DeckNumber");
		field.m_DropNumber[0] = MakeNumber("DropNumber");
		field.m_PlayerRoot = new[] { new GameObject("Player_0"), new GameObject("Player_1") };
		field.AddPlayer(new PlayerInfo(1, "player", 3, false), MakeDeck(Defines.PLAYER.PLAY, 1, 100, deck_num));
		field.AddPlayer(new PlayerInfo(2, "cpu", 0, true), MakeDeck(Defines.PLAYER.ENEMY_1, 2, 200, deck_num));
		me = field.GetPlayer(1);
		cpu = field.GetPlayer(2);
		return field;
	}

	// Skill_0118の配置時ドローは、リーダーが色"4"でサイヤ人のときだけ引き、条件を満たさない配置では始まらない
	[Fact]
	public void Skill0118DrawsOnPlacementOnlyForAYellowSaiyanLeader()
	{
		// With a single deck card, a successful draw moves exactly that card into hand.
		MakeField(1, out Player me, out Player cpu);
		StateInfo state = new StateInfo(0, 1, 2, new int[] { 1, 2 });
		PhaseMain phase = new PhaseMain();
		phase.SetInfo(null, null, state, 1, null);
		CardInfo card = MakeCard(60, "118", Defines.PLAYER.PLAY, 1, CardInfo.POSITION.CHARACTER);
		me.AppendList(me.CharacterCard, card);

		// The first instance is built while the leader lacks the condition: BaseIsExecute and
		// Start both refuse, and nothing is drawn.
		SkillBase failed = Battle.Skill_0118.Place.Create();
		failed.Info = card;
		Assert.False(failed.BaseIsExecute(state, me, cpu));
		Assert.False(failed.Start(me, cpu, null));
		Assert.Empty(me.HandCard);

		// A fresh skill instance is created after the leader gets colour "4" and feature "サイヤ人",
		// so nothing from the refused instance carries over.
		me.HeroCard.Color = "4";
		me.HeroCard.FeatureID = "サイヤ人";
		SkillBase skill = Battle.Skill_0118.Place.Create();
		skill.Info = card;
		Assert.True(skill.BaseIsExecute(state, me, cpu));
		// 先に動いた別のスキルの後の再チェックでも一覧に残る
		Assert.True(skill.BaseIsExecute(state, me, cpu));
		Assert.True(skill.Start(me, cpu, null));
		Assert.False(skill.Update(phase, me, cpu));
		Assert.Single(me.HandCard);
	}

	// Skill_0581は選んだ神のエネルギーをドロップへ置く(相手側はログの選択を再生する)
	[Fact]
	public void Skill0581PutsThePickedKamiEnergyInTheDropZone()
	{
		Field field = MakeField(3, out Player me, out Player cpu);
		// 場の初期化が作るものと、画面のエネルギー枚数(UIのプレハブが持つもの)
		field.m_SelectCardListFlow = new PhaseBase.SelectCardListFlow();
		AddFieldUI();
		// Slot 0 of both energy count Text arrays is filled and shows "1", matching the player's
		// one energy card.
		foreach (string name in new[] { "m_EnergyNumber", "m_EnergyAllNumber" })
		{
			Text[] numbers = (Text[])typeof(FieldUI).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(field.m_FieldUI);
			numbers[0] = new GameObject(name).AddComponent<Text>();
			numbers[0].text = "1";
		}
		// With cpu set as PlayLog's play player, me is the side that replays the selection carried
		// in the log.
		PlayLog.Instance.SetPlayPlayer(cpu);
		StateInfo state = new StateInfo(0, 1, 2, new int[] { 1, 2 });
		state.Phase = StateInfo.PHASE.MAIN;
		PhaseMain phase = new PhaseMain();
		phase.SetInfo(null, null, state, 1, null);
		CardInfo card = MakeCard(60, "581", Defines.PLAYER.PLAY, 1, CardInfo.POSITION.CHARACTER);
		me.AppendList(me.CharacterCard, card);
		CardInfo energy = MakeCard(61, "0", Defines.PLAYER.PLAY, 1, CardInfo.POSITION.ENERGY);
		energy.FeatureID = "神";
		MakeView(energy);
		me.AppendList(me.EnergyCard, energy);

		SkillBase skill = Battle.Skill_0581.Activated.Create();
		skill.Info = card;
		skill.Card = MakeView(card);
		Assert.True(skill.BaseIsExecute(state, me, cpu));
		PlayLogInfo log = new PlayLogInfo(state);
		// The log's choices: one energy card picked, at index 0 (the only energy card), and no
		// drop cards.
		log.Param[(int)Battle.Skill_0581.Activated.SKILL_PARAM_0581.SELECT_ENERGY_NUM] = 1;
		log.Param[(int)Battle.Skill_0581.Activated.SKILL_PARAM_0581.SELECT_ENERGY_INDEX_1] = 0;
		log.Param[(int)Battle.Skill_0581.Activated.SKILL_PARAM_0581.SELECT_DROP_NUM] = 0;
		Assert.True(skill.Start(me, cpu, log));
		// Each pass clears the energy card's MOVE state so that a skill waiting on the move can
		// continue; the 20-pass bound ends the loop if Update never returns true, and the
		// assertions then fail.
		for (int i = 0; i < 20 && !skill.Update(phase, me, cpu); i++) energy.SetState(CardInfo.STATE.MOVE, false);

		Assert.Empty(me.EnergyCard);
		Assert.Same(energy, Assert.Single(me.DropCard));
		Assert.Equal(CardInfo.POSITION.DROP, energy.Position);
		// The deck keeps all 3 of its cards, because the skill moves only the energy card.
		Assert.Equal(3, me.Deck.GetRestNum(true));
	}

	// 起動中のまま次のターンになったカード"95"のスキルは、改めて条件を見てから使える
	[Fact]
	public void AnActivatedSkillLeftRunningIsCheckedAgainOnTheNextTurn()
	{
		MakeField(3, out Player me, out Player cpu);
		CardInfo card = MakeCard(60, "95", Defines.PLAYER.PLAY, 1, CardInfo.POSITION.CHARACTER);
		card.FeatureID = "フリーザ軍";
		SkillBase skill = Battle.Skill_NA_0095.Activated.Create();
		skill.Info = card;
		card.SkillList.Add(skill);
		me.AppendList(me.CharacterCard, card);
		MakeView(card);

		StateInfo state = new StateInfo(0, 1, 2, new int[] { 1, 2 });
		state.Phase = StateInfo.PHASE.MAIN;
		// In player 1's MAIN phase the skill may run. After ChangeNextPlayer passes the turn to
		// the cpu, it is refused, loses IsReady and stops running; turning back makes it usable
		// again.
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

	// 場のキャラクターのスキルを、ライフ2枚でメインフェイズに最後まで動かす(パワーアップの演出とライフ表示、フェードの板はプレハブのもの)
	static CardInfo RunInMainPhase(string sys_id, SkillBase skill, Player me, Player cpu)
	{
		AddEffects();
		FieldUI ui = AddFieldUI();
		ui.SetFadeActive(false);
		// Slot 0 of the life display gets a Text starting at "0"; the two LIFE cards added next
		// use uids 70 and 71.
		Text[] life_number = (Text[])typeof(FieldUI).GetField("m_LifeNumber", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ui);
		life_number[0] = new GameObject("Life0").AddComponent<Text>();
		life_number[0].text = "0";
		for (int i = 0; i < 2; ++i)
		{
			me.AppendList(me.LifeCard, MakeCard(70 + i, "0", Defines.PLAYER.PLAY, 1, CardInfo.POSITION.LIFE));
		}
		CardInfo card = MakeCard(60, sys_id, Defines.PLAYER.PLAY, 1, CardInfo.POSITION.CHARACTER);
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
		// Each pass clears MOVE on every hand card, for skills that move cards to hand and wait
		// for the move, with at most 10 passes.
		for (int i = 0; i < 10 && !skill.Update(phase, me, cpu); i++)
		{
			me.HandCard.ForEach(info => info.SetState(CardInfo.STATE.MOVE, false));
		}
		return card;
	}

	// カード"171"の効果(パワーとクリティカル)は、ターンの途中でカードが場を離れるとどちらも消える
	[Fact]
	public void APowerAndCriticalSkillGoTogetherWhenTheCardLeavesMidTurn()
	{
		MakeField(3, out Player me, out Player cpu);
		SkillBase skill = Battle.Skill_NA_0171.Activated.Create();
		CardInfo card = RunInMainPhase("171", skill, me, cpu);
		// Skill 171 adds 5000 power and a Critical skill at index 1; SkillReset must remove both,
		// leaving power 0 and only the original skill.
		Assert.Equal(5000, card.UpPower);
		Assert.IsType<Battle.Skill_NA_0171.Critical>(card.SkillList[1]);

		// メインフェイズのうちに手札へ戻る
		card.SkillReset();
		Assert.Equal(0, card.UpPower);
		Assert.Same(skill, Assert.Single(card.SkillList));
	}

	// カード"173"の効果(ダブルストライクと2回攻撃)も、ターンの途中でカードが場を離れるとどちらも消える
	[Fact]
	public void ADoubleStrikeAndDoubleAttackGoWhenTheCardLeavesMidTurn()
	{
		MakeField(3, out Player me, out Player cpu);
		me.HeroCard.FeatureID = "サイヤ人";
		SkillBase skill = Battle.Skill_NA_0173.Activated.Create();
		CardInfo card = RunInMainPhase("173", skill, me, cpu);
		// With a "サイヤ人" leader, skill 173 appends DoubleStrike and DoubleAttack, both from other
		// cards' skill namespaces, after the original skill.
		Assert.IsType<Battle.Skill_NA_0169.DoubleStrike>(card.SkillList[1]);
		Assert.IsType<Battle.Skill_NA_0130.DoubleAttack>(card.SkillList[2]);

		// メインフェイズのうちに手札へ戻る
		card.SkillReset();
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
		// With an empty M_skill table the labels are built from an empty detail text, giving "_1"
		// and "_2", and both skills are still made.
		SetMaster(new M_skill[0]);
		CardInfo card = MakeCard(52, "6", Defines.PLAYER.PLAY, 1, CardInfo.POSITION.DECK);
		SkillList.CreateSkillList(ref card);

		Assert.Equal(2, card.SkillList.Count);
		Assert.Equal("_1", card.SkillList[0].TextLabel);
		Assert.Equal("_2", card.SkillList[1].TextLabel);
	}

	// 04弾の破壊スキル: アタック中のカードに+5000、ターン終了で別のプレイヤーを渡されても、上げたプレイヤーから下げる
	[Fact]
	public void TheBreakBoostOfSkill0101ComesOffThePlayerItWasGivenTo()
	{
		StandInLoop.Reset();
		Setting.Instance.Clear();
		new GameObject("Cameras").AddComponent<CCameraControl>();
		new GameObject("BattleScene").AddComponent<BattleScene>();
		AddEffects();
		Field field = Field.Instance;
		field.AddPlayer(new PlayerInfo(1, "player", 3, false), MakeDeck(Defines.PLAYER.PLAY, 1, 100, 1));
		field.AddPlayer(new PlayerInfo(2, "cpu", 0, true), MakeDeck(Defines.PLAYER.ENEMY_1, 2, 200, 1));
		Player me = field.GetPlayer(1);
		Player cpu = field.GetPlayer(2);
		CardInfo card = MakeCard(53, "0", Defines.PLAYER.PLAY, 1, CardInfo.POSITION.CHARACTER);
		SkillBase skill = Battle.Skill_0101.Break.Create();
		skill.Info = card;
		card.SkillList.Add(skill);
		me.AppendList(me.CharacterCard, card);
		MakeView(card);
		// The break skill works on the card set as me's AttackCard.
		me.AttackCard = card;

		Assert.True(skill.Start(me, cpu, null));
		// The first Update waits on the card's move and returns false; once MOVE is cleared, the
		// second returns true with 5000 on me's attack total.
		Assert.False(skill.Update(null, me, cpu));
		card.SetState(CardInfo.STATE.MOVE, false);
		Assert.True(skill.Update(null, me, cpu));
		Assert.Equal(5000, me.AttackTotalPower);

		// ターン終了: 相手のプレイヤーを渡されて解除する
		Assert.False(skill.Start(cpu, me, null));
		Assert.Equal(0, me.AttackTotalPower);
		Assert.Equal(0, cpu.AttackTotalPower);
	}

	// カード"18"のオート: 確認に赤(いいえ)で答えると、スキルのログは1つだけ送られる
	[Fact]
	public void AnsweringNoToSkillNa0018SendsOneSkillLog()
	{
		MakeField(1, out Player me, out Player cpu);
		FieldUI ui = AddFieldUI();
		PlayLog.Instance.SetPlayPlayer(me);
		CardInfo card = MakeCard(54, "18", Defines.PLAYER.PLAY, 1, CardInfo.POSITION.CHARACTER);
		SkillBase skill = Battle.Skill_NA_0018.Automatic.Create();
		skill.Info = card;
		// The skill's StateInfo is set directly, since Update is passed no phase here.
		skill.StateInfo = new StateInfo(0, 1, 2, new int[] { 1, 2 });

		Assert.True(skill.Start(me, cpu, null));
		Assert.False(skill.Update(null, me, cpu));
		// 確認ウィンドウの赤ボタンを押す
		typeof(FieldUI).GetMethod("RedButtonCallBack", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ui, new object[] { null, null });
		Assert.False(skill.Update(null, me, cpu));
		// Two more Updates finish the skill, and exactly one SKILL log is recorded, with
		// SELECT_CONFIRM 0 for the No answer.
		Assert.True(skill.Update(null, me, cpu));

		PlayLogInfo log = Assert.Single(PlayLog.Instance.GetLogList());
		Assert.Equal(PlayLogInfo.TYPE.SKILL, log.LogType);
		Assert.Equal(0, log.Param[(int)Battle.Skill_NA_0018.Automatic.SKILL_PARAM_SUB.SELECT_CONFIRM]);
	}

	// カード"139"のオート: 対人戦の相手側は、2枚引いた後に相手がログで選んだ手札を除外する(コンボパワーの一番高いカードではない)
	[Fact]
	public void SkillNa0139RemovesTheHandCardTheOpponentLoggedInPvp()
	{
		StandInLoop.Reset();
		Setting.Instance.Clear();
		// With m_IsPvp set and the opponent not a CPU player, the card to remove must come from
		// the opponent's log.
		Setting.Instance.m_IsPvp = true;
		new GameObject("Cameras").AddComponent<CCameraControl>();
		new GameObject("BattleScene").AddComponent<BattleScene>();
		Field field = Field.Instance;
		AddFieldUI();
		field.m_PlayerRoot = new[] { new GameObject("Player_0"), new GameObject("Player_1") };
		field.m_HandRoot = new GameObject("HandCardRoot");
		GameObject deck_number = new GameObject("DeckNumber");
		deck_number.AddComponent<TextMesh>();
		deck_number.AddComponent<MeshRenderer>();
		field.m_DeckNumber[1] = deck_number.AddComponent<MenuText>();
		field.m_SelectFrame[0] = new GameObject("SelectFrame").AddComponent<Sprite2D>();
		field.m_HandScrollList = new HandScrollList(null, null);
		field.AddPlayer(new PlayerInfo(1, "player", 3, false), MakeDeck(Defines.PLAYER.PLAY, 1, 100, 1));
		field.AddPlayer(new PlayerInfo(2, "opponent", 3, false), MakeDeck(Defines.PLAYER.ENEMY_1, 2, 200, 3));
		Player me = field.GetPlayer(1);
		Player opponent = field.GetPlayer(2);
		PlayLog.Instance.SetPlayPlayer(me);
		CardInfo strong = MakeCard(250, "0", Defines.PLAYER.ENEMY_1, 2, CardInfo.POSITION.HAND);
		// strong gets 5000 combo power, so a pick by the highest combo power would remove strong
		// rather than logged.
		strong.AddUpComboPower(5000);
		CardInfo logged = MakeCard(251, "0", Defines.PLAYER.ENEMY_1, 2, CardInfo.POSITION.HAND);
		opponent.AppendList(opponent.HandCard, strong);
		opponent.AppendList(opponent.HandCard, logged);
		foreach (CardInfo own in opponent.HandCard) MakeView(own);
		// Views are made for the opponent's hand and deck cards, the cards that the draw and the
		// removal move.
		foreach (CardInfo own in opponent.Deck.GetCard(CardInfo.POSITION.DECK)) MakeView(own);
		CardInfo card = MakeCard(252, "139", Defines.PLAYER.ENEMY_1, 2, CardInfo.POSITION.BULLET);
		SkillBase skill = Battle.Skill_NA_0139.Automatic.Create();
		skill.Info = card;
		StateInfo state = new StateInfo(0, 1, 2, new int[] { 1, 2 });
		skill.StateInfo = state;
		PhaseMain phase = new PhaseMain();
		phase.SetInfo(null, null, state, 1, null);

		// 相手の端末から届いたスキルのログ: 手札の2枚目を除外
		PlayLogInfo log = new PlayLogInfo(state);
		// The log belongs to player 2 and picks hand index 1; with strong at index 0 and logged at
		// index 1, that pick is logged.
		log.LogStateInfo.PlayPlayerID = 2;
		log.LogType = PlayLogInfo.TYPE.SKILL;
		log.Param[(int)Battle.Skill_NA_0139.Automatic.SKILL_PARAM_SUB.SELECT_INDEX_1] = 1;
		PlayLog.Instance.AddLog(log);

		Assert.True(skill.Start(opponent, me, null));
		// Two Updates draw two deck cards, taking the hand from 2 to 4; MOVE is then cleared on
		// all four so that the removal step can go on.
		Assert.False(skill.Update(phase, opponent, me));
		Assert.False(skill.Update(phase, opponent, me));
		Assert.Equal(4, opponent.HandCard.Count);
		foreach (CardInfo hand in opponent.HandCard) hand.SetState(CardInfo.STATE.MOVE, false);
		for (int i = 0; i < 5; ++i) Assert.False(skill.Update(phase, opponent, me));

		// Five more Updates remove one card: 3 remain, logged is gone and strong is kept.
		Assert.Equal(3, opponent.HandCard.Count);
		Assert.DoesNotContain(logged, opponent.HandCard);
		Assert.Contains(strong, opponent.HandCard);
	}
}
