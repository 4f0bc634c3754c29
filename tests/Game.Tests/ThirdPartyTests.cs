using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ThirdPartyTests
{
	// A sound bank as the sound tool writes it: DSM strips every space and line break before it
	// parses, and turns the escaped "\\n" of a comment into a line break.
	const string BANK_SE = @"{
		""Bank"": {
			""BANK_SE"": [
				{ ""Number"": 1, ""ClipName"": ""02_menu01"", ""WavName"": ""se_menu01"", ""Volume"": 0.8, ""Pan"": -0.5,
				  ""DownLimitPitch"": 0, ""UpLimitPitch"": 0, ""Loop"": false, ""IsLoopHead"": false, ""Attack"": 0, ""Release"": 0.25,
				  ""FilterGroup"": """", ""Comment"": ""menu\\\\nopen"", ""VoiceLimit"": """", ""Priority"": 3, ""First"": true, ""Category"": [] },
				{ ""Number"": 2, ""ClipName"": ""14_cancel"", ""WavName"": ""se_cancel"", ""Volume"": 1, ""Pan"": 0,
				  ""DownLimitPitch"": -0.1, ""UpLimitPitch"": 0.1, ""Loop"": true, ""IsLoopHead"": false, ""Attack"": 0.5, ""Release"": 0,
				  ""FilterGroup"": """", ""Comment"": """", ""VoiceLimit"": """", ""Priority"": 1, ""First"": false, ""Category"": [] }
			]
		}
	}";

	[Fact]
	public void DsmLoadsItsSystemFileReadsABankAndPlaysFromIt()
	{
		StandInLoop.Reset();
		// Awake reads the shipped system file Sound/SoundWork and makes its slots.
		new GameObject("DontDestroyManager").AddComponent<DSM>();
		Assert.Equal(16, DSM.ForPlayerGetAudioSourceNum());

		DSM.ReadBank(BANK_SE);

		Assert.Equal(new List<string> { "SE" }, DSM.ForPlayerGetBankNameList());
		Assert.Equal(2, DSM.ForPlayerGetBankItemNum("SE"));
		Assert.Equal("se_menu01", DSM.ForPlayerGetBankInfoWavName("SE__02_menu01"));
		Assert.Equal(0.8f, DSM.ForPlayerGetBankInfoVolume("SE__02_menu01"));
		Assert.Equal(-0.5f, DSM.ForPlayerGetBankInfoPan("SE__02_menu01"));
		Assert.Equal("menu\nopen", DSM.ForPlayerGetBankInfoComment("SE__02_menu01"));
		Assert.True(DSM.ForPlayerGetBankInfoIsFirst("SE__02_menu01"));
		Assert.True(DSM.ForPlayerGetBankInfoIsLoop("SE__14_cancel"));
		Assert.Equal(-0.1f, DSM.ForPlayerGetBankInfoPitchDown("SE__14_cancel"));

		// Setting the bank loads its clips; a clip of it then plays in a slot.
		DSM.SetBank("SE");
		Assert.Equal(new List<string> { "SE" }, DSM.ForPlayerGetLoadedBankNameList());
		Assert.True(DSM.Play("SE", "02_menu01") >= 0);
		Assert.Equal(-1, DSM.Play("SE", "99_unknown"));
	}

	// The menu scene fades the sound in over half a second; once the fade is over, a sound
	// started before it is back at its bank volume.
	[Fact]
	public void DsmFadeInEndsAtTheVolumeTheSoundHadBefore()
	{
		StandInLoop.Reset();
		new GameObject("DontDestroyManager").AddComponent<DSM>();
		DSM.ReadBank(BANK_SE);
		DSM.SetBank("SE");
		AudioSource source = DSM.ForPlayerGetAudioSource(DSM.Play("SE", "02_menu01") & 0xff);
		Assert.Equal(0.8f, source.volume);

		DSM.FadeIn(0.5f);
		StandInLoop.Frames(40);

		Assert.Equal(0.8f, source.volume);
	}
}
