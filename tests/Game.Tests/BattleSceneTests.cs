/*
 * Two tests that drive battle code through StandInLoop's frame loop after calling
 * StandInLoop.Reset. The first builds a Field with two players from generated decks, gives the CPU
 * side a ThinkingRoutineManager, and polls ThinkingCharge frame by frame: it expects CHARGE on a
 * five-card hand and NON_CHARGE once the hand is cut to one. The second builds an ESS effect as a
 * root, emitter and particle hierarchy with ScriptableObject nodes. It runs frames and reads the
 * particle's active works through ActiveWorks to check their count and how far they have moved.
 */
using System.Collections.Generic;
using Battle;
using UnityEngine;
using Xunit;

public class BattleSceneTests
{
	// 発射されたパーティクルのワーク(全ランタイムのアクティブなもの)
	static List<RuntimeWork> ActiveWorks(ESSNode particle)
	{
		List<RuntimeWork> list = new List<RuntimeWork>();
		// Runtimes sit in a LinkedList, but each runtime's active works are chained through their
		// own Next field, so the two loops walk the lists differently. The list comes out in
		// runtime order, then work order.
		for (LinkedListNode<Runtime> r = particle.runtimes.First; r != null; r = r.Next)
		{
			for (RuntimeWork w = r.Value.active_works.First; w != null; w = w.Next)
			{
				list.Add(w);
			}
		}
		return list;
	}

	/// <summary>
	/// Every card, hero and deck alike, gets the given side. The deck cards are otherwise default
	/// CardInfo objects, so only their count and position matter.
	/// </summary>
	static Deck MakeDeck(Defines.PLAYER side, int card_num)
	{
		CardInfo[] hero = new CardInfo[] { new CardInfo() };
		hero[0].PlayerType = side;
		hero[0].Position = CardInfo.POSITION.HERO;
		List<CardInfo> cards = new List<CardInfo>();
		for (int i = 0; i < card_num; i++)
		{
			CardInfo card = new CardInfo();
			card.PlayerType = side;
			card.Position = CardInfo.POSITION.DECK;
			cards.Add(card);
		}
		return new Deck(ref hero, ref cards);
	}

	// 思考が終わるまでフレームを回して、CPU の選んだチャージを返す
	static PlayLogInfo WaitCharge(ThinkingRoutineManager manager, Player cpu)
	{
		// Gives the thinking routine up to 300 frames. A null return means it never answered,
		// which the NotNull check below turns into a failure.
		for (int i = 0; i < 300; i++)
		{
			PlayLogInfo log = manager.ThinkingCharge(cpu);
			if (log != null) return log;
			StandInLoop.Frame();
		}
		return null;
	}

	[Fact]
	public void CpuRoutineChargesFromTheFieldTheEngineDealt()
	{
		StandInLoop.Reset();
		Setting.Instance.Clear();	// a free CPU battle, not a tutorial or mission that an earlier test set up
		new GameObject("Camera").AddComponent<CCameraControl>();
		GameObject scene_obj = new GameObject("BattleScene");
		// The scene object stays inactive, so the BattleScene added to it is not awakened and is
		// only handed to Field.
		scene_obj.SetActive(false);
		Field field = new Field(scene_obj.AddComponent<BattleScene>(), new MissionData());
		field.AddPlayer(new PlayerInfo(1, "player", 0, false), MakeDeck(Defines.PLAYER.PLAY, 10));
		field.AddPlayer(new PlayerInfo(2, "cpu", 0, true), MakeDeck(Defines.PLAYER.ENEMY_1, 10));
		Player human = field.GetPlayer()[0];
		Player cpu = field.GetPlayer()[1];
		cpu.Deck.Draw(cpu.HandCard, 5);

		// CPU 対戦で Field.Init がするように、相手側に思考を付ける
		ThinkingRoutineManager manager = new GameObject("AI").AddComponent<ThinkingRoutineManager>();
		// The IDs come from the PlayerInfo objects above: 1 for the player and 2 for the CPU.
		manager.Init(new StateInfo(0, human.Info.ID, cpu.Info.ID, new int[] { human.Info.ID, cpu.Info.ID }));
		// Clear above reset the tutorial flag, so this routine is set up as in a free CPU battle.
		manager.AddThinkingRoutine(cpu, human, Setting.Instance.m_IsTutorial);

		// 手札が2枚以上でエネルギーが6未満ならチャージする
		PlayLogInfo log = WaitCharge(manager, cpu);
		Assert.NotNull(log);
		Assert.Equal(PlayLogInfo.TYPE.CHARGE, log.LogType);
		Assert.Equal(cpu.Info.ID, log.LogStateInfo.PlayPlayerID);

		// 手札が1枚だけになった場はチャージしない
		while (cpu.HandCard.Count > 1)
		{
			// With the five drawn cards, four move to EnergyCard and one stays in hand.
			cpu.EnergyCard.Add(cpu.HandCard[0]);
			cpu.HandCard.RemoveAt(0);
		}
		Assert.Equal(PlayLogInfo.TYPE.NON_CHARGE, WaitCharge(manager, cpu).LogType);
	}

	[Fact]
	public void EssEmitterEmitsParticlesThatMoveOutOverFrames()
	{
		StandInLoop.Reset();
		GameObject root_obj = new GameObject("Effect");
		ESSRoot root = root_obj.AddComponent<ESSRoot>();
		root.SyncShurikenMode = false;
		root.camTrans = root_obj.transform;

		// 全方向エミッター: 1ステップに1個、最大5個、秒速60で放つ
		GameObject emitter_obj = new GameObject("Emitter");
		emitter_obj.transform.SetParent(root_obj.transform, false);
		ESSOmniEmittter emitter = emitter_obj.AddComponent<ESSOmniEmittter>();
		esNodeOmniEmitter emitter_node = ScriptableObject.CreateInstance<esNodeOmniEmitter>();
		emitter_node.life = -1.0f;
		emitter_node.frequency = 1.0f;
		emitter_node.particle_max = 5.0f;
		emitter_node.particle_speed = 60.0f;
		emitter.SetNode(emitter_node);

		GameObject particle_obj = new GameObject("Particle");
		particle_obj.transform.SetParent(emitter_obj.transform, false);
		ESSSpriteParticle particle = particle_obj.AddComponent<ESSSpriteParticle>();
		// numMaxWork and particle_max are both 5, the count asserted at the end.
		particle.numMaxWork = 5;
		esSpriteParticle particle_node = ScriptableObject.CreateInstance<esSpriteParticle>();
		particle_node.life = 1000.0f;
		particle_node.size = 1.0f;
		particle_node.scale_start = particle_node.scale_end = 1.0f;
		particle_node.aspect_start = particle_node.aspect_end = 1.0f;
		particle_node.color_start = particle_node.color_end = Vector4.one;
		particle.SetNode(particle_node);

		// エディタでの準備(再初期化)のあと、実行
		root.InitRoot();
		StandInLoop.Frame();
		root.Play();
		StandInLoop.Frames(3);

		List<RuntimeWork> first = ActiveWorks(particle);
		Assert.NotEmpty(first);
		// oldest holds a reference to the work itself, so reading its position after 30 more
		// frames shows how far that same work has moved.
		RuntimeWork oldest = first[0];
		float distance = oldest.position.magnitude;
		Assert.True(distance > 0.0f);

		StandInLoop.Frames(30);

		// 最大数で止まり、先に出たものは外へ進み続ける
		Assert.Equal(5, ActiveWorks(particle).Count);
		Assert.True(oldest.position.magnitude > distance);
		Assert.True(root.isRunning);
	}
}
