/*
 * Drives menu and battle UI components through their public setters and the frame loop, then
 * checks the text, sprites, sorting layers, blink colour, search result, friend lists and rental
 * slots they leave. Serialized fields that a prefab's inspector would fill are written by
 * reflection through SetSerialized. Sprites come from NamedSprite and are told apart by name. Most
 * tests start from StandInLoop.Reset; the card search test builds plain objects only and touches
 * no scene.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MenuPartsTests
{
	// What the prefab's inspector would hold.
	static void SetSerialized(object target, string field, object value)
	{
		// Public and non-public instance fields are searched by exact name; if the field is
		// renamed or misspelled, GetField returns null and the SetValue call throws, so the test
		// fails at setup rather than passing silently.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	static Sprite NamedSprite(string name)
	{
		// A 1x1 texture is enough, because the tests compare only a sprite's name or whether a
		// sprite is set at all.
		Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
		sprite.name = name;
		return sprite;
	}

	[Fact]
	public void MenuTextShowsACountFadesAndHidesWithItsRenderer()
	{
		StandInLoop.Reset();
		// The battle's deck counter: a TextMesh and its renderer under MenuText.
		var obj = new GameObject("DeckNumber");
		obj.AddComponent<TextMesh>();
		var renderer = obj.AddComponent<MeshRenderer>();
		var text = obj.AddComponent<MenuText>();

		text.SetNumber(50);
		text.SetSortingLayer("Card");
		text.SetColor(Color.black);
		// The alpha is set after the colour black, and the expected colour is (0, 0, 0, 0.5), so
		// SetAlpha has to keep the RGB set before it and change only the alpha.
		text.SetAlpha(0.5f);
		text.SetRenderEnable(false);

		// Each setter runs before any assertion, so the final state of all of them is checked
		// together: the text "50", the Card layer on the renderer, the colour, and the disabled
		// renderer seen both directly and through IsRenderEnable.
		Assert.Equal("50", text.GetText());
		Assert.Equal("Card", renderer.sortingLayerName);
		Assert.Equal(new Color(0f, 0f, 0f, 0.5f), obj.GetComponent<TextMesh>().color);
		Assert.False(renderer.enabled);
		Assert.False(text.IsRenderEnable());
	}

	[Fact]
	public void TenkaitiRankShowsItsClassImagesAndTheEmptyClassForAnUnknownId()
	{
		StandInLoop.Reset();
		var rank = new GameObject("TenkaitiRank").AddComponent<TenkaitiRank>();
		var alphabet = new GameObject("Alphabet").AddComponent<CustomImage>();
		var name = new GameObject("Name").AddComponent<CustomImage>();
		// Index 0 of each array is the sprite named by RankerClass's null-class constants; the
		// unknown-id case below expects that entry to be the one shown.
		SetSerialized(rank, "m_ClassAlphabetSprites", new[] { NamedSprite(RankerClass.TEXTURE_NAME_NULL_CLASS_ALPHABET), NamedSprite("Obj_rank_3") });
		SetSerialized(rank, "m_ClassNameSprites", new[] { NamedSprite(RankerClass.TEXTURE_NAME_NULL_CLASS_NAME), NamedSprite("Obj_rank_3_a") });
		SetSerialized(rank, "m_AlphabetImage", alphabet);
		SetSerialized(rank, "m_NameImage", name);

		// With a master row passed in, each image takes the sprite whose name equals rank_image_id
		// or name_image_id.
		rank.SetView(new M_battle_rank { id = "3", rank_image_id = "Obj_rank_3", name_image_id = "Obj_rank_3_a" });
		Assert.Equal("Obj_rank_3", alphabet.sprite.name);
		Assert.Equal("Obj_rank_3_a", name.sprite.name);

		// After the switch to ALPHABET_SMALL, an id with no master row must show the null-class
		// alphabet sprite and leave the name image's object inactive.
		rank.SetSize(TenkaitiRank.SIZE.ALPHABET_SMALL);
		// No master row has this id.
		rank.SetView("99");
		Assert.Equal(RankerClass.TEXTURE_NAME_NULL_CLASS_ALPHABET, alphabet.sprite.name);
		Assert.False(name.gameObject.activeSelf);
	}

	[Fact]
	public void SortingLayerPutsEveryChildRendererOnItsLayerAlsoOnesSpawnedLater()
	{
		StandInLoop.Reset();
		var effect = new GameObject("Effect");
		var part = new GameObject("Part").AddComponent<MeshRenderer>();
		part.transform.SetParent(effect.transform, false);

		// The component is added while Part already exists, and Spawned is parented only after the
		// properties are set; one frame then has to pass for both renderers to end on layer GUI
		// with order 50.
		var layer = effect.AddComponent<SortingLayer>();
		layer.SetAllChildren = true;
		layer.LayerName = "GUI";
		layer.OrderInLayer = 50;
		var spawned = new GameObject("Spawned").AddComponent<MeshRenderer>();
		spawned.transform.SetParent(effect.transform, false);
		StandInLoop.Frame();

		Assert.Equal("GUI", part.sortingLayerName);
		Assert.Equal(50, part.sortingOrder);
		Assert.Equal("GUI", spawned.sortingLayerName);
		Assert.Equal(50, spawned.sortingOrder);
	}

	[Fact]
	public void BlinkingImagesTakeOneSharedColourBetweenWhiteAndFaint()
	{
		StandInLoop.Reset();
		var first = new GameObject("First").AddComponent<CustomImageBlink>();
		var second = new GameObject("Second").AddComponent<CustomImageBlink>();
		first.sprite = NamedSprite("button_blink");
		second.sprite = NamedSprite("button_blink");

		// After 10 frames the two blinkers must hold exactly the same colour, with alpha between
		// 0.3 and 0.99.
		StandInLoop.Frames(10);

		Assert.Equal(first.color, second.color);
		Assert.InRange(first.color.a, 0.3f, 0.99f);
	}

	/// <summary>
	/// Only id, card type, cost and strike are set; the search test expects cost to act as the
	/// LEVEL value and card_type_id "1" to be a leader.
	/// </summary>
	static CardSystemInfo Card(string id, string card_type_id, int cost, int strike)
	{
		return new CardSystemInfo { m_Card = new M_card { id = id, card_type_id = card_type_id, cost = cost, strike = strike } };
	}

	[Fact]
	public void CardSearchKeepsCardsMatchingAnyValueOfEachCategoryAndEveryCategory()
	{
		var cards = new List<CardSystemInfo>
		{
			Card("1", "2", 3, 1),
			Card("2", "2", 3, 2),
			Card("3", "2", 3, 3),
			Card("4", "2", 4, 1),
			// A leader has no level, so a level condition drops it.
			Card("5", "1", 3, 1),
		};
		// Values inside one category are alternatives, and every category must hold; the empty
		// SKILL list is expected to filter nothing. Trace: LEVEL 3 keeps 1, 2, 3 and leader 5 by
		// cost, the level rule drops leader 5, and STRIKE 1 or 2 drops 3, leaving 1 and 2.
		var conditions = new Dictionary<CardSearch.PARAM, List<string>>
		{
			{ CardSearch.PARAM.LEVEL, new List<string> { "3" } },
			{ CardSearch.PARAM.STRIKE, new List<string> { "1", "2" } },
			{ CardSearch.PARAM.SKILL, new List<string>() },
		};

		// The list is filtered in place through ref, so cards itself holds the survivors, in their
		// original order.
		CardSearch.SearchCondtions(ref cards, conditions);

		Assert.Equal(new[] { "1", "2" }, cards.Select(card => card.m_Card.id));
	}

	// The friend list screen hands the scroll its list, then again after a reload.
	[Fact]
	public void FriendScrollLeavesTheCallersListsTheirFriends()
	{
		StandInLoop.Reset();
		var scroll = new GameObject("FriendScroll").AddComponent<FrienedScroll>();
		var first = new List<FriendListInfo> { new FriendListInfo { m_Id = "1", m_MenuCharId = "1" } };
		var reloaded = new List<FriendListInfo> { new FriendListInfo { m_Id = "2", m_MenuCharId = "2" } };

		// The same list object is handed over twice, then a different one; the assertions check
		// that both caller lists end with exactly the entries the test put in them.
		scroll.SetFriendInfoList(first);
		first.Add(new FriendListInfo { m_Id = "3", m_MenuCharId = "3" });
		scroll.SetFriendInfoList(first);
		scroll.SetFriendInfoList(reloaded);

		Assert.Equal(new[] { "1", "3" }, first.Select(friend => friend.m_Id));
		Assert.Single(reloaded);
	}

	// A friend lends more cards than the panel has slots: the slots show the first ones.
	[Fact]
	public void RentalCardPanelFillsItsSlotsWhenAFriendLendsMoreCards()
	{
		StandInLoop.Reset();
		// Master rows 1 to 3 each carry an image_id, so every slot filled from those ids has an
		// image to load.
		SkillTests.SetMaster(new[] { new M_card { id = "1", image_id = "1" }, new M_card { id = "2", image_id = "2" }, new M_card { id = "3", image_id = "3" } });
		// Inactive, as before the prefab's Awake, which wants the prefab's buttons.
		var obj = new GameObject("CanvasFriendRentalCard");
		// The object is deactivated before AddComponent so that the panel's Awake does not run
		// while its buttons are unset.
		obj.SetActive(false);
		var panel = obj.AddComponent<CanvasFriendRentalCard>();
		var slots = new CanvasCard[2];
		for (int i = 0; i < slots.Length; i++)
		{
			slots[i] = new GameObject("Card" + i).AddComponent<CanvasCard>();
			slots[i].m_CardImage = new GameObject("Image" + i).AddComponent<CustomImage>();
		}
		SetSerialized(panel, "m_CanvasCard", slots);

		// Three ids arrive for two slots: the slots must take ids 1 and 2 in order, each with a
		// sprite, and id 3 must be left out without any exception.
		panel.SetCardID("1,2,3", "friend");

		Assert.Equal(new[] { "1", "2" }, slots.Select(slot => slot.m_CardInfo.m_Card.id));
		Assert.All(slots, slot => Assert.NotNull(slot.m_CardImage.sprite));
	}
}
