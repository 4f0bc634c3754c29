using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Saves go to the stand-in's Application.persistentDataPath (under /tmp); each test deletes what it wrote.
public class DataTests
{
	// A deck parsed from a reply is saved, found again under its name and read back by Load,
	// not kept from memory: the tutorial decks put in between are replaced by the saved ones.
	[Fact]
	public void DeckSavedByDeckManagerIsReadBackByLoad()
	{
		StandInLoop.Reset();
		Assert.True(UserCardDataManager.ParseJson(LitJson.JsonMapper.ToObject(
			"[{\"user_has_card_id\":\"11\",\"card_id\":\"101\",\"ic_serial_code\":\"0123abcd\",\"is_rental\":\"true\"}]")));
		try
		{
			Assert.True(DeckManager.Instance.ParseJson(LitJson.JsonMapper.ToObject(
				"[{\"deck_index\":\"1\",\"index\":\"0\",\"card_id\":\"101\",\"user_has_card_id\":\"11\",\"is_borrowed\":\"false\"}," +
				"{\"deck_index\":\"2\",\"index\":\"0\",\"card_id\":\"-1\",\"user_has_card_id\":\"-1\",\"is_borrowed\":\"false\"}]")));
			Assert.True(LocalConnectFileManager.IsExist("DeckData"));

			DeckManager.InitTutorialDeck();
			Assert.True(DeckManager.Load());

			Assert.Equal(2, DeckManager.Instance.GetDeckNum());
			List<CardSystemInfo> deck = DeckManager.Instance.GetDeck(1);
			CardSystemInfo card = Assert.Single(deck);
			Assert.Equal("11", card.m_UniqueData[0].m_UniqueId);
			Assert.True(card.m_IsScanedCard);
			Assert.True(card.m_IsLendSetting);
			Assert.Empty(DeckManager.Instance.GetDeck(2));
		}
		finally
		{
			DeckManager.DataDelete();
			UserCardDataManager.DataDelete();
		}
	}

	// Delete finds the file under the name Save wrote it, so a deleted deck is no longer loadable.
	[Fact]
	public void DeletedDeckIsGoneAndLoadFails()
	{
		StandInLoop.Reset();
		Assert.True(LocalConnectFileManager.Save("DeckData", "{}"));
		Assert.True(DeckManager.IsSaveDataExist());

		Assert.True(DeckManager.DataDelete());

		Assert.False(LocalConnectFileManager.IsExist("DeckData"));
		Assert.Equal(string.Empty, LocalConnectFileManager.Load("DeckData"));
		Assert.False(DeckManager.Load());
	}

	// A request answers on the frame loop, never inside its constructor, with the reply parsed.
	[Fact]
	public void RequestCallsBackOnTheFrameLoopWithTheParsedReply()
	{
		StandInLoop.Reset();
		var responses = new List<ResponseData>();
		ConnectBase answered = null;
		ConnectBase.SetHideConnectingOnce();

		var connect = new ConnectGetDeckData((c, response) => { answered = c; responses.Add(response); });
		Assert.Empty(responses);

		StandInLoop.Frames(3);

		ResponseData reply = Assert.Single(responses);
		Assert.Same(connect, answered);
		Assert.True(reply.result);
		Assert.Null(reply.dataJson);
		Assert.False(ConnectBase.IsFaildedSave());
	}
}
