/*
 * Plays sound effects and music through a fixed pool of AudioSource slots. A single MonoBehaviour
 * owns the pool and keeps it alive across scenes, configured by JSON that defines master volume,
 * slot count, voice limits, volume categories, filter groups and banks of clip entries. Awake
 * reads the system JSON (and in debug mode every bank file) and builds the slots. Callers then
 * load a bank's clips from Resources or an AssetBundle, synchronously or by coroutine, into a
 * dictionary keyed "bank__clip". Play picks a slot through GetSource's limit and priority rules,
 * configures it in SetPlayParameter, and returns an id that packs the slot index with a call
 * counter. Update advances per-slot attack, release and fade ramps plus the global fade, and the
 * static entry points act on s_instance, so they need Awake to have run first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// Holds both the static bank tables and the per-instance slot state; only the first instance
/// survives Awake.
/// </summary>
class DSM : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake and read by GetInstance and the static calls; this class never clears
	/// it.
	/// </summary>
	private static DSM s_instance = null;

	/// <summary>
	/// Overlap, in samples, between the end of a loop head and the start of its loop body: 2048 *
	/// 0.5625 = 1152. For a 44100 Hz head clip this schedules the loop about 0.026 s before the
	/// head ends. ForPlayerSetDelayBlock can change it.
	/// </summary>
	private float m_loop_delay_block = 2048.0f*0.5625f;

	[SerializeField]
	private List<AudioSource> m_source;

	/// <summary>
	/// One PlayInfo per slot, created in slot order with id equal to its index. GetSource re-sorts
	/// it by start time, so code that pairs m_playinfo[i] with m_source[i] needs it sorted back by
	/// id first, as SetPlayParameter and GetSource's failure path do.
	/// </summary>
	private List<PlayInfo> m_playinfo;

	/// <summary>
	/// Banks registered by SetBank or SetBankWithoutClip. It stops SetBank from loading a bank's
	/// clips twice and feeds the ForPlayer name lists.
	/// </summary>
	private List<string> m_setbanks;
	/// <summary>
	/// Loaded clips keyed "bank__clip". A loop-head entry also has "bank__clip_head" for its head,
	/// while the plain key holds the loop body.
	/// </summary>
	private Dictionary<string, AudioClip> m_clips;

	/// <summary>
	/// Filter groups by name from the system JSON; a non-empty map makes Awake add filter
	/// components to every slot.
	/// </summary>
	private Dictionary<string, Filter> m_filter;

	/// <summary>
	/// Bank name to its entries keyed by clip name. It is static, so definitions stay until
	/// RemoveBank.
	/// </summary>
	private static Dictionary<string,Dictionary<string, Bank>> s_bank;
	/// <summary>
	/// The same entries as s_bank in file order, for index-based loops; both maps are added to and
	/// removed from together.
	/// </summary>
	private static Dictionary<string,List<Bank>> s_banklist; // to speed up

	/// <summary>
	/// Slot count read from SoundSlotNum; also the loop bound in FadeInSlot and FadeOutSlot.
	/// </summary>
	private int m_slot_num;
	/// <summary>
	/// Master volume, kept within 0 to 1 when set through SetMasterVolume, and a factor in every
	/// CalcVolume result.
	/// </summary>
	private float m_standard_volume;
	/// <summary>
	/// Length of the running global fade; the fade ends and both times reset to zero once
	/// m_now_fadetime reaches it.
	/// </summary>
	private float m_end_fadetime;
	private float m_now_fadetime;

	// system info value
	private Dictionary<string,int> m_limit_id;
	/// <summary>
	/// Maximum simultaneous voices per limit group, indexed by the id stored in m_limit_id.
	/// </summary>
	private List<int> m_limit_num;
	/// <summary>
	/// Category name to the index used in m_category_vol, m_category_default and Bank.category.
	/// </summary>
	private Dictionary<string,int> m_category_id;
	/// <summary>
	/// Current per-category volume multipliers, changed by ChangeCategoryVolume.
	/// </summary>
	private List<float> m_category_vol;
	/// <summary>
	/// File values that the Restore methods copy back into m_category_vol.
	/// </summary>
	private List<float> m_category_default;

	// call counter
	private static int s_call_count = 11;


	// for async count
	private static int s_is_loadasync;

	/// <summary>
	/// When set in the inspector, Awake and ReadClipsFromResources use the Debug/Sound paths, and
	/// Awake also reads every bank file found there.
	/// </summary>
	public bool m_is_debug;
	/// <summary>
	/// Only FADEIN and FADEOUT do work in Update; IsReady reports false for the three LOAD states.
	/// </summary>
	public enum State {
		STARTLOAD,
		LOADSYSTEM,
		LOADBANK,
		LOADCLIP,
		WAIT,
		PAUSE,
		FADEIN,
		FADEOUT,
	};
	public State m_state;

	/// <summary>
	/// One clip entry from a bank file. is_pitch is true when either pitch limit is non-zero,
	/// voice_limit_id is -1 for no group, and category holds indices into m_category_vol.
	/// </summary>
	private class Bank
	{
		public int num;
		public string name;
		public string wavname;
		public float	volume;
		public float	pan;
		public bool		is_pitch;
		public float	pitch_down;
		public float	pitch_up;
		public bool		is_loop;
		public bool		has_loophead;
		public float	attack;
		public float	release;
		public string	filter_group;
		public string	comment;
		public int		voice_limit_id;
		public string	voice_limit;
		public int		priority;
		public bool		is_first;
		public List<int>	category;
	};
	
	private bool m_is_use_filter;
	/// <summary>
	/// A filter group: filter_flag ORs FilterFlag bits, and the param maps hold values under
	/// prefixed keys such as lp_cutoff_freq, written in ReadSystemJson and read in
	/// SetPlayParameter.
	/// </summary>
	private class Filter
	{
		public int filter_flag;
		public Dictionary<string, int> param_int;
		public Dictionary<string, float> param_float;
		public Dictionary<string, string> param_string;
	};
	/// <summary>
	/// Bits of Filter.filter_flag, one per filter component Awake adds; SetPlayParameter applies
	/// REVERB_PRESET in preference to REVERB_DETAIL when both are set.
	/// </summary>
	enum FilterFlag
	{
		LOWPASS			= 1 << 0,
		HIGHPASS		= 1 << 1,
		ECHO			= 1 << 2,
		DISTORTION		= 1 << 3,
		REVERB_PRESET	= 1 << 4,
		REVERB_DETAIL	= 1 << 5,
		CHORUS			= 1 << 6,
	}

	/// <summary>
	/// Per-slot playback state. inout_time and localfade_time are signed: positive runs a rise from
	/// silence, negative runs a fall to silence that stops the slot, and zero means no ramp.
	/// </summary>
	private class PlayInfo
	{
		public AudioSource source;
		public string bankname;
		public Bank bank;
		public float start_time;
		public float tmp_volume;		// 比較用、最大値として
		public float inout_time;		// attack/release の状態機械を実現する為の変数
		public float inout_nowtime;		// 現在の状態時間

		public float localfade_time;	// フェードを実現する為の変数
		public float localfade_nowtime;	// 現在フェード状態時間
		public bool is_dirty;			// フィルターやパン、同じゲームオブジェクトのもの(ESM_SEのもの2つ再生等)、
										// Update()で設定する前に変更を行ったか

		public int id;					// slotのidを入れとく。
		/// <summary>
		/// Slot index in the low 8 bits and the call counter above them; compared with caller ids
		/// so that handles to a reused slot are rejected.
		/// </summary>
		public int playid;
	};

	/// <summary>
	/// Layout of play ids: id = slot | (counter &lt;&lt; 8) and slot = id &amp; 0xff, so only slot
	/// indices 0 to 255 survive the mask.
	/// </summary>
	enum PlayID
	{
		SHIFT = 8,
		MASK = 0xff,
	};


	/// <summary>
	/// Returns null until the first Awake has run.
	/// </summary>
	public static DSM GetInstance()
	{
		if( s_instance == null ) {
			return null;
		}

		return s_instance;
	}

	/// <summary>
	/// The system JSON is read before the slots are built because m_slot_num and m_filter come from
	/// it. s_instance is set before any ReadBank call because ReadBank returns early while it is
	/// null and needs its limit and category tables.
	/// </summary>
	void Awake()
	{
		// A second instance removes itself so the singleton keeps the initialized first instance.
		if( s_instance != null ) {
			Destroy( this );
			return;
		}
		// Keeps the manager and its child slot objects across scene loads.
		DontDestroyOnLoad( base.gameObject );
		s_instance = this;

		m_standard_volume = 1.0f;

		m_state = State.STARTLOAD;
			
		s_bank = new Dictionary<string,Dictionary<string, Bank>>();
		s_banklist = new Dictionary<string,List<Bank>>();

		// Json Load.
		if( m_is_debug ) {
			// Debug mode reads SoundWork as the system file, then every other TextAsset in the
			// folder as a bank file.
			var file_path = StringTable.Instance.GetBuiltInFilePath("Debug/Sound/SoundWork");
			TextAsset text = Resources.Load(file_path, typeof( TextAsset ) ) as TextAsset;
			ReadSystemJson( text.text );

			file_path = StringTable.Instance.GetBuiltInFilePath("Debug/Sound");
			TextAsset[] texts = Resources.LoadAll<TextAsset>(file_path);
			if( texts != null ) {
				foreach( TextAsset t in texts ) {
					// SoundWork was already read as the system file; reading it again would re-add
					// any banks it holds, and s_bank.Add throws on a duplicate bank name.
					if( t.name == "SoundWork" ) {
						continue;
					}
					ReadBank( t.text );
				}
			} else {
				Debug.Log( "No TextAssets." );
			}
		} else {
			var file_path = StringTable.Instance.GetBuiltInFilePath("Sound/SoundWork");
			TextAsset text = Resources.Load(file_path, typeof( TextAsset ) ) as TextAsset;
			ReadSystemJson( text.text );
		}

		// Slot Initialize.
		if( m_source == null ) {
			m_source = new List<AudioSource>(m_slot_num);
		}

		// Numbering continues from the sources already present, so with 2 serialized sources and
		// SoundSlotNum 8 the new objects are AudioSourceForDSM2 to AudioSourceForDSM7.
		int index = m_source.Count;

		// 足りない分を増やす。
		while( m_source.Count < m_slot_num ) {
			// Each generated slot is its own object, kept across scenes and parented under the
			// manager.
			GameObject source = new GameObject();
			source.name = "AudioSourceForDSM" + index; 
			DontDestroyOnLoad( source );
			source.AddComponent<AudioSource>();
			
			m_source.Add( source.GetComponent<AudioSource>() );
			source.transform.parent = base.gameObject.transform;
			
			index++;
		}

		// PlayInfo i is bound to m_source[i] and gets id i, which later sorts use to restore slot
		// order.
		m_playinfo = new List<PlayInfo>(m_source.Count);
		for( int i=0; i<m_source.Count; i++ ) {
			m_playinfo.Add( new PlayInfo() );
			m_playinfo[i].start_time  = 0.0f;
			m_playinfo[i].source   = m_source[i];
			m_playinfo[i].source.playOnAwake = false;
			m_playinfo[i].bank     = null;
			m_playinfo[i].tmp_volume   = 0.0f;
			m_playinfo[i].inout_time   = 0.0f;
			m_playinfo[i].inout_nowtime   = 0.0f;
			m_playinfo[i].localfade_time = 0.0f;
			m_playinfo[i].localfade_nowtime = 0.0f;
			m_playinfo[i].is_dirty		= false;
			m_playinfo[i].id = i;
			m_playinfo[i].playid = 0;
		}

		m_is_use_filter = false;
		// Every slot gets all six filter components, disabled, so SetPlayParameter can look them
		// up and enable them per filter group instead of adding components at play time.
		if( m_filter.Count > 0 ) {
			m_is_use_filter = true;
			// フィルターをつける。
			foreach( AudioSource src in m_source ) {
				GameObject temp = src.gameObject;
				Behaviour b;
				// lowpass
				b = temp.AddComponent<AudioLowPassFilter>();
				b.enabled = false;

				// high
				b = temp.AddComponent<AudioHighPassFilter>();
				b.enabled = false;

				// echo
				b = temp.AddComponent<AudioEchoFilter>();
				b.enabled = false;

				// Distortion
				b = temp.AddComponent<AudioDistortionFilter>();
				b.enabled = false;

				// Reverb
				b = temp.AddComponent<AudioReverbFilter>();
				b.enabled = false;

				// Chorus
				b = temp.AddComponent<AudioChorusFilter>();
				b.enabled = false;
			}
		}
		
		m_state = State.WAIT;
		// The clip map and set-bank list are created last, so clip loaders and SetBank need Awake
		// to have finished.
		m_clips = new Dictionary<string, AudioClip>();
		m_setbanks = new List<string>();
		s_is_loadasync = 0;
	}

	public void LoadAssetBundle( AssetBundle ab )
	{
	}

	// debug.
	public static void ReadBank( string jsonstr )
	{
		// 単体でこのメソッドを呼び出されたケース。
		if( s_instance == null ) {
			Debug.Log( "Not Initialized DSM." );
			return;
		}

		// Removes spaces, tabs, line breaks and full-width spaces before parsing, including those
		// inside quoted values, so a clip name or comment written with spaces is stored without
		// them.
		jsonstr = jsonstr.Replace (" ", string.Empty).Replace ("\t", string.Empty).Replace ("\r", string.Empty).Replace ("\n", string.Empty).Replace("　", string.Empty); 
		JSONObject sys = JSONObject.Parse( jsonstr );

		ReadBank( sys );
	}

	/// <summary>
	/// Each key under "Bank" is one bank whose value is an array of entries. A VoiceLimit or
	/// Category name missing from the system tables throws KeyNotFoundException, and a repeated
	/// ClipName within a bank or a repeated bank name throws on Add.
	/// </summary>
	private static void ReadBank( JSONObject jobj )
	{
		foreach( KeyValuePair<string,JSONValue> child in jobj.GetObject("Bank") ) {
			Dictionary<string,Bank> pb = new Dictionary<string, Bank>();
			List<Bank> pbl = new List<Bank>();
			foreach( JSONValue v in child.Value.Array ) {
				JSONObject o = v.Obj;
				Bank b = new Bank();
				b.num = (int)o.GetNumber("Number");
				b.name = o.GetString("ClipName");
				b.wavname = o.GetString("WavName");
				b.volume = (float)o.GetNumber("Volume");
				b.pan = (float)o.GetNumber("Pan");
				b.pitch_down = (float)o.GetNumber("DownLimitPitch");
				b.pitch_up = (float)o.GetNumber("UpLimitPitch");
				// Both limits at zero means no random pitch, so SetPlayParameter uses pitch 1.
				if( b.pitch_down == 0.0f && b.pitch_up == 0.0f ) {
					b.is_pitch = false;
				} else {
					b.is_pitch = true;
				}
				b.is_loop = o.GetBoolean("Loop");
				b.has_loophead = o.GetBoolean("IsLoopHead");

				b.attack = (float)o.GetNumber("Attack");
				b.release = (float)o.GetNumber("Release");
				b.filter_group = o.GetString("FilterGroup");
				b.comment = o.GetString("Comment");
				// Turns the escaped sequences in the file text into a real newline and quote.
				b.comment = b.comment.Replace( "\\\\n", "\n" );
				b.comment = b.comment.Replace( "\\\"", "\"" );

				b.voice_limit = o.GetString("VoiceLimit");
				if( !string.IsNullOrEmpty(b.voice_limit) ) {
					b.voice_limit_id = s_instance.m_limit_id[ b.voice_limit ];
				} else {
					b.voice_limit_id = -1;
				}
				b.priority = (int)o.GetNumber("Priority");
				b.is_first = o.GetBoolean("First");
				b.category = new List<int>();
				foreach( JSONValue jcname in o.GetArray( "Category" ) ) {
					b.category.Add( s_instance.m_category_id[ jcname.Str ] );
				}

				pb.Add( b.name, b );
				pbl.Add( b );
			}

			// Drops the first five characters of the key, so key BANK_SE is stored as bank SE.
			string name = child.Key.Remove( 0, 5 ); // remove "BANK_".

			s_bank.Add( name, pb );
			s_banklist.Add( name, pbl );
		}
	}

	// このメソッドが呼ばれるのは、ビルドインの、バンクが読み込まれてない時。
	// AssetBundleのデータはロードされてから、この関数が呼ばれる。
	public static void RemoveBank( string bank_name )
	{
		// 単体でこのメソッドを呼び出されたケース。
		if( s_instance == null ) {
			return;
		}
		
		if( s_bank.ContainsKey( bank_name ) ) {
			// from m_clips
			ClearBank( bank_name );
			// from bank info
			s_bank.Remove( bank_name );
			s_banklist.Remove( bank_name );
		}
	}

	/// <summary>
	/// Reads System settings, voice limits, categories and filter groups, then the banks in the
	/// same document; Awake calls it before the slots exist.
	/// </summary>
	private void ReadSystemJson( string jsonstr )
	{
		jsonstr = jsonstr.Replace (" ", string.Empty).Replace ("\t", string.Empty).Replace ("\r", string.Empty).Replace ("\n", string.Empty).Replace("　", string.Empty); 

		JSONObject sys = JSONObject.Parse( jsonstr );
		// SoundSlotNum sets how many slots Awake ensures; Volume becomes the master volume.
		m_slot_num = (int)sys.GetObject("System").GetNumber("SoundSlotNum");
		m_standard_volume = (float)sys.GetObject("System").GetNumber("Volume");

		int i = 0;
		m_limit_id = new Dictionary<string, int>();
		m_limit_num = new List<int>();
		// Limit groups get ids 0, 1, 2 and so on in the order the parser enumerates them, and
		// ReadBank maps each entry's VoiceLimit name through m_limit_id to that id.
		foreach( KeyValuePair<string,JSONValue> child in sys.GetObject("System").GetObject( "VoiceLimit" ) ) {
			m_limit_id.Add( child.Key, i++ );

			m_limit_num.Add( (int)child.Value.Number );
		}

		i = 0;
		m_category_id = new Dictionary<string, int>();
		m_category_vol = new List<float>();
		m_category_default = new List<float>();
		// Each category's number is both its current and its default volume, so the Restore
		// methods return to the file value.
		foreach( KeyValuePair<string,JSONValue> child in sys.GetObject("System").GetObject( "Category" ) ) {
			m_category_id.Add( child.Key, i++ );

			m_category_vol.Add( (float)child.Value.Number );
			m_category_default.Add( (float)child.Value.Number );
		}

		m_filter = new Dictionary<string,Filter>();
		foreach( KeyValuePair<string,JSONValue> child in sys.GetObject("Filter") ) {
			Filter f = new Filter();
			f.filter_flag = 0;

			f.param_int = new Dictionary<string, int>();
			f.param_float = new Dictionary<string, float>();
			f.param_string = new Dictionary<string, string>();

			JSONObject temp = child.Value.Obj;
			foreach( KeyValuePair<string,JSONValue> param in temp ) {
				// A group can combine several filters, each setting its own flag bit; keys not
				// named in the switch add nothing.
				switch( param.Key ) {
					case "LowPassFilter":
						f.filter_flag |= (int)FilterFlag.LOWPASS;
						// int
						f.param_int.Add( "lp_cutoff_freq", (int)param.Value.Obj.GetNumber("CutOff_Freq") );
						// float
						f.param_float.Add( "lp_resonanceq", (float)param.Value.Obj.GetNumber("ResonanceQ") );
						break;
					case "HighPassFilter":
						f.filter_flag |= (int)FilterFlag.HIGHPASS;
						// int
						f.param_int.Add( "hp_cutoff_freq", (int)param.Value.Obj.GetNumber("CutOff_Freq") );
						// float
						f.param_float.Add( "hp_resonanceq", (float)param.Value.Obj.GetNumber("ResonanceQ") );
						break;
					case "Echo":
						f.filter_flag |= (int)FilterFlag.ECHO;
						// Int
						f.param_int.Add( "ec_delay", (int)param.Value.Obj.GetNumber("Delay") );
						// float
						f.param_float.Add( "ec_decayratio", (float)param.Value.Obj.GetNumber("DecayRatio") );
						f.param_float.Add( "ec_drymix", (float)param.Value.Obj.GetNumber("DryMix") );
						f.param_float.Add( "ec_wetmix", (float)param.Value.Obj.GetNumber("WetMix") );
						break;
					case "Distortion":
						f.filter_flag |= (int)FilterFlag.DISTORTION;
						// float
						f.param_float.Add( "dt_level", (float)param.Value.Obj.GetNumber("Distortion_Level") );
						break;
					case "Reverb_Preset":
						f.filter_flag |= (int)FilterFlag.REVERB_PRESET;
						// string
						f.param_string.Add( "rp_preset", param.Value.Obj.GetString("Reverb_Preset") );
						break;
					case "Reverb_Detail":
						f.filter_flag |= (int)FilterFlag.REVERB_DETAIL;
						// float
						f.param_float.Add( "rd_dry_level", (float)param.Value.Obj.GetNumber("Dry_Level") );
						f.param_float.Add( "rd_room", (float)param.Value.Obj.GetNumber("Room") );
						f.param_float.Add( "rd_room_lf", (float)param.Value.Obj.GetNumber("Room_LF") );
						f.param_float.Add( "rd_room_hf", (float)param.Value.Obj.GetNumber("Room_HF") );
						f.param_float.Add( "rd_decay_time", (float)param.Value.Obj.GetNumber("Decay_Time") );
						f.param_float.Add( "rd_decay_hfratio", (float)param.Value.Obj.GetNumber("Decay_HFRatio") );
						f.param_float.Add( "rd_reflevel", (float)param.Value.Obj.GetNumber("Reflections_Level") );
						f.param_float.Add( "rd_refdelay", (float)param.Value.Obj.GetNumber("Reflections_Delay") );
						f.param_float.Add( "rd_hfreference", (float)param.Value.Obj.GetNumber("HFReference") );
						f.param_float.Add( "rd_lfreference", (float)param.Value.Obj.GetNumber("LFReference") );
						f.param_float.Add( "rd_reverb_delay", (float)param.Value.Obj.GetNumber("Reverb_Delay") );
						f.param_float.Add( "rd_reverb_level", (float)param.Value.Obj.GetNumber("Reverb_Level") );
						f.param_float.Add( "rd_diffusion", (float)param.Value.Obj.GetNumber("Diffusion") );
						f.param_float.Add( "rd_density", (float)param.Value.Obj.GetNumber("Density") );
						f.param_float.Add( "rd_room_rolloff_factor", (float)param.Value.Obj.GetNumber("Room_Rolloff_Factor") );
						break;
					case "Chorus":
						f.filter_flag |= (int)FilterFlag.CHORUS;
						// float
						f.param_float.Add( "ch_drymix", (float)param.Value.Obj.GetNumber("Dry_Mix") );
						f.param_float.Add( "ch_wetmix1", (float)param.Value.Obj.GetNumber("Wet_Mix_1") );
						f.param_float.Add( "ch_wetmix2", (float)param.Value.Obj.GetNumber("Wet_Mix_2") );
						f.param_float.Add( "ch_wetmix3", (float)param.Value.Obj.GetNumber("Wet_Mix_3") );
						f.param_float.Add( "ch_delay", (float)param.Value.Obj.GetNumber("Delay") );
						f.param_float.Add( "ch_rate", (float)param.Value.Obj.GetNumber("Rate") );
						f.param_float.Add( "ch_depth", (float)param.Value.Obj.GetNumber("Depth") );
						break;
				}
			}
			m_filter.Add( child.Key, f );
		}

		// The system document can carry banks too; its Bank object is read like any bank file.
		ReadBank( sys );
	}

	/// <summary>
	/// For each slot, attack/release runs first, then the slot fade, then the global fade. is_dirty
	/// marks that an earlier stage already wrote this frame's volume, so later stages multiply that
	/// value instead of overwriting it from CalcVolume.
	/// </summary>
	void Update()
	{
		for( int i=0; i<m_source.Count; i++ ) {
			PlayInfo ref_p = m_playinfo[i];
			// Cleared at the start of each frame so only this frame's writes count.
			ref_p.is_dirty = false;

			// Attack: with attack 0.5 s, after 0.2 s the volume is CalcVolume * 0.4. At the end
			// the volume snaps to CalcVolume and the ramp stops.
			if( ref_p.inout_time > 0.0f ) {
				ref_p.inout_nowtime += Time.deltaTime;

				if( ref_p.inout_nowtime >= ref_p.inout_time ) {
					ref_p.inout_time = 0.0f;
					m_source[i].volume = CalcVolume( ref_p.bank );
					ref_p.is_dirty = true;
				} else {
					// attack.
					float rate = ref_p.inout_nowtime / ref_p.inout_time;
					m_source[i].volume = CalcVolume( ref_p.bank ) * rate;
					ref_p.is_dirty = true;
				}
			} else if( ref_p.inout_time < 0.0f ) {
				ref_p.inout_nowtime -= Time.deltaTime;

				if( ref_p.inout_nowtime <= ref_p.inout_time ) {
					ref_p.inout_time = 0.0f;
					m_source[i].volume = 0.0f;
					m_source[i].Stop();
					ref_p.is_dirty = true;
				} else {
					// release.
					float rate = 1.0f - ( ref_p.inout_nowtime / ref_p.inout_time );
					m_source[i].volume = CalcVolume( ref_p.bank ) * rate;
					ref_p.is_dirty = true;
				}
			}

			// Slot fade-in scales whatever the attack stage wrote this frame, or the bank volume
			// if it wrote nothing. At the end the volume is left as it is or reset to CalcVolume.
			if( ref_p.localfade_time > 0.0f ) {
				ref_p.localfade_nowtime += Time.deltaTime;

				if( ref_p.localfade_nowtime >= ref_p.localfade_time ) {
					ref_p.localfade_time = 0.0f;
					if( ref_p.is_dirty ) {
						m_source[i].volume *= 1.0f;
					} else {
						m_source[i].volume = CalcVolume( ref_p.bank );
					}
					ref_p.is_dirty = true;
				} else {
					// fade.
					float local_rate = ref_p.localfade_nowtime / ref_p.localfade_time;
					if( ref_p.is_dirty ) {
						m_source[i].volume *= local_rate;
					} else {
						m_source[i].volume = CalcVolume( ref_p.bank ) * local_rate;
					}
					ref_p.is_dirty = true;
				}
			} else if( ref_p.localfade_time < 0.0f ) {
				ref_p.localfade_nowtime -= Time.deltaTime;
				if( ref_p.localfade_nowtime <= ref_p.localfade_time ) {
					ref_p.localfade_time = 0.0f;
					m_source[i].volume = 0.0f;
					m_source[i].Stop();
					ref_p.is_dirty = true;
				} else {
					// fade.
					float local_rate = 1.0f - ( ref_p.localfade_nowtime / ref_p.localfade_time );
					if( ref_p.is_dirty ) {
						m_source[i].volume *= local_rate;
					} else {
						m_source[i].volume = CalcVolume( ref_p.bank ) * local_rate;
					}
					ref_p.is_dirty = true;
				}
			}
		}

		// Global fades run after the per-slot stages, so they multiply volumes already written
		// this frame.
		switch( m_state ) {
			case State.STARTLOAD:
				break;
			case State.LOADSYSTEM:
				break;
			case State.LOADBANK:
				break;
			case State.LOADCLIP:
				break;
			case State.WAIT:
				break;
			case State.PAUSE:
				break;
			case State.FADEIN:
				m_now_fadetime += Time.deltaTime;
				// At the end of a fade-in, slots untouched this frame get back the volume saved by
				// SetFadeInStart. With fade_time 0 this happens on the first frame, before any
				// division by the zero length.
				if( m_now_fadetime >= m_end_fadetime ) {
					foreach( PlayInfo p in m_playinfo ) {
						if( !p.is_dirty ) {
							p.source.volume = p.tmp_volume;
						}
					}
					m_now_fadetime = 0.0f;
					m_end_fadetime = 0.0f;
					m_state  = State.WAIT;
				} else {
					UpdateFadeIn();
				}
				break;
			case State.FADEOUT:
				m_now_fadetime += Time.deltaTime;
				// A finished fade-out stops every slot and returns to WAIT.
				if( m_now_fadetime >= m_end_fadetime ) {
					StopAll();
					m_now_fadetime = 0.0f;
					m_end_fadetime = 0.0f;
					m_state  = State.WAIT;
				} else {
					UpdateFadeOut();
				}
				break;
		}
	}

	// For Player. 実行できる状態か？
	public static bool IsReady()
	{
		if( s_instance == null ) {
			return false;
		}

		if( s_instance.m_state == State.LOADSYSTEM ||
			s_instance.m_state == State.LOADBANK ||
			s_instance.m_state == State.LOADCLIP ) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Sets a named category's current volume (unknown names throw) and reapplies volumes to slots
	/// without a ramp. Slots mid-ramp pick up the change on their next Update through CalcVolume.
	/// </summary>
	public static void ChangeCategoryVolume( string cat, float vol )
	{
		if( s_instance == null ) {
			return;
		}

		s_instance.m_category_vol[ s_instance.m_category_id[cat] ] = vol;
		RecalcVolume();
	}

	public static void RestoreCategoryVolume( string cat )
	{
		if( s_instance == null ) {
			return;
		}
		
		s_instance.m_category_vol[ s_instance.m_category_id[cat] ] = s_instance.m_category_default[ s_instance.m_category_id[cat] ];
		RecalcVolume();
	}

	/// <summary>
	/// Resets every category to its file default.
	/// </summary>
	public static void RestoreCategoryVolumeAll( string cat )
	{
		if( s_instance == null ) {
			return;
		}

		for( int i=0; i<s_instance.m_category_vol.Count; i++ ) {
			s_instance.m_category_vol[i] = s_instance.m_category_default[i];
		}
		RecalcVolume();
	}



	// リソースからのロード
	public static void ReadClipsFromResources( string bankname )
	{
		if( s_instance == null ) {
			return;
		}

		// Debug mode reads from Debug/Sound/<bank>/, otherwise from Sound/<bank>/.
		if( s_instance.m_is_debug ) {
			// s_bank and s_banklist hold the same entries, so either count bounds the index.
			for( int i=0; i<s_bank[bankname].Count; i++ ) {
				if( s_banklist[bankname][i].has_loophead ) {
					var path = StringTable.Instance.GetBuiltInFilePath(
						"Debug/Sound/" + bankname + "/" + s_banklist[bankname][i].wavname + "_head");
					AudioClip clip = ( AudioClip )Resources.Load(
							path, typeof(AudioClip));
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name + "_head", clip );

					path = StringTable.Instance.GetBuiltInFilePath(
						"Debug/Sound/" + bankname + "/" + s_banklist[bankname][i].wavname + "_loop");
					clip = ( AudioClip )Resources.Load(
						path, typeof(AudioClip));
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
				}
				else if( s_banklist[bankname][i].is_loop ) {
					var path = StringTable.Instance.GetBuiltInFilePath(
						"Debug/Sound/" + bankname + "/" + s_banklist[bankname][i].wavname + "_loop");
					AudioClip clip = ( AudioClip )Resources.Load(
							path, typeof(AudioClip));
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
				} else {
					var path = StringTable.Instance.GetBuiltInFilePath(
						"Debug/Sound/" + bankname + "/" + s_banklist[bankname][i].wavname);
					AudioClip clip = ( AudioClip )Resources.Load(
							path, typeof(AudioClip));
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
				}
			}
		} else {
			for( int i=0; i<s_bank[bankname].Count; i++ ) {
				if( s_banklist[bankname][i].has_loophead ) {
					var path = StringTable.Instance.GetBuiltInFilePath(
						"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname + "_head" );
					AudioClip clip = ( AudioClip )Resources.Load(
						path, typeof(AudioClip));
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name + "_head", clip );

					path = StringTable.Instance.GetBuiltInFilePath(
						"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname + "_loop" );
					clip = ( AudioClip )Resources.Load(
						path, typeof(AudioClip));
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
				}
				else if( s_banklist[bankname][i].is_loop ) {
					var path = StringTable.Instance.GetBuiltInFilePath(
						"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname + "_loop" );
					AudioClip clip = ( AudioClip )Resources.Load(
						path, typeof(AudioClip));
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
				} else {
					var path = StringTable.Instance.GetBuiltInFilePath(
						"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname );
					AudioClip clip = ( AudioClip )Resources.Load(
						path, typeof(AudioClip));
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
				}
			}
		}
	}

	/// <summary>
	/// True while any loading coroutine has started and not yet finished; s_is_loadasync is shared
	/// by all four coroutine loaders.
	/// </summary>
	public static bool IsLoadNow()
	{
		if( s_is_loadasync > 0 ) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Starts a coroutine on the instance that loads the bank's clips one request at a time, always
	/// from Sound/&lt;bank&gt;/ whatever m_is_debug is set to. Clips become playable as each
	/// request finishes, so poll IsLoadNow before relying on the whole bank.
	/// </summary>
	public static void ReadClipsFromResourcesAsync( string bankname )
	{
		if( s_instance == null ) {
			return;
		}

		s_instance.ReadClipsFromResourcesAsyncCall( bankname );
	}

	private void ReadClipsFromResourcesAsyncCall( string bankname )
	{
		StartCoroutine( ReadClipsFromResourcesCoroutine( bankname ) );
	}

	private IEnumerator ReadClipsFromResourcesCoroutine( string bankname )
	{
		// Paired with the decrement at the end of the loop.
		s_is_loadasync++;

		for( int i=0; i<s_bank[bankname].Count; i++ ) {
			if( s_banklist[bankname][i].has_loophead ) {
				string filePath = StringTable.Instance.GetBuiltInFilePath(
					"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname + "_head" );
				
				ResourceRequest rr = Resources.LoadAsync(filePath, typeof(AudioClip));
				// Yielding the request suspends the coroutine until the clip has loaded.
				yield return rr;
				AudioClip clip = rr.asset as AudioClip;
				s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name + "_head", clip );
				
				filePath = StringTable.Instance.GetBuiltInFilePath(
					"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname + "_loop" );
				rr = Resources.LoadAsync(filePath, typeof(AudioClip));
				yield return rr;
				clip = rr.asset as AudioClip;
				s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
			}
			else if( s_banklist[bankname][i].is_loop ) {
				string filePath = StringTable.Instance.GetBuiltInFilePath(
					"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname + "_loop" );

				ResourceRequest rr = Resources.LoadAsync(filePath, typeof(AudioClip));
				yield return rr;
				AudioClip clip = rr.asset as AudioClip;
				s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
			} else {
				string filePath = StringTable.Instance.GetBuiltInFilePath(
					"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname );

				ResourceRequest rr = Resources.LoadAsync(filePath, typeof(AudioClip));
				yield return rr;
				AudioClip clip = rr.asset as AudioClip;
				s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
			}
		}

		s_is_loadasync--;
		yield break;
	}
	
	// リソースからのロード ClipName指定
	public static void ReadClipSingleFromResources( string bankname, string clipname )
	{
		if( s_instance == null ) {
			return;
		}

		if( s_instance.m_clips.ContainsKey( bankname + "__" + clipname ) ) {
			return;
		}

		if( s_bank.ContainsKey( bankname ) ) {
			for( int i=0; i<s_bank[bankname].Count; i++ ) {
				if( clipname == s_banklist[bankname][i].name ) {
					if( s_banklist[bankname][i].has_loophead ) {
						var path = StringTable.Instance.GetBuiltInFilePath(
							"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname + "_head" );
						
						AudioClip clip = ( AudioClip )Resources.Load(
							path, typeof(AudioClip));
						s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name + "_head", clip );
						
						path = StringTable.Instance.GetBuiltInFilePath(
							"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname + "_loop" );
						clip = ( AudioClip )Resources.Load(
							path, typeof(AudioClip));
						s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
					}
					else if( s_banklist[bankname][i].is_loop ) {
						var path = StringTable.Instance.GetBuiltInFilePath(
							"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname + "_loop" );
						
						AudioClip clip = ( AudioClip )Resources.Load(
							path, typeof(AudioClip));
						s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
					} else {
						var path = StringTable.Instance.GetBuiltInFilePath(
							"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname );
						
						AudioClip clip = ( AudioClip )Resources.Load(
							path, typeof(AudioClip));
						s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
					}
					break;
				}
			}
		}
	}

	// リソースからのロード 非同期版 ClipName指定
	public static void ReadClipSingleFromResourcesAsync( string bankname, string clipname )
	{
		if( s_instance == null ) {
			return;
		}

		if( s_instance.m_clips.ContainsKey( bankname + "__" + clipname ) ) {
			return;
		}

		if( s_bank.ContainsKey( bankname ) ) {
			s_instance.ReadClipSingleFromResourcesAsyncCall( bankname, clipname );
		}
	}

	private void ReadClipSingleFromResourcesAsyncCall( string bankname, string clipname )
	{
		StartCoroutine( ReadClipSingleFromResourcesAsyncCoroutine( bankname, clipname ) );
	}

	private IEnumerator ReadClipSingleFromResourcesAsyncCoroutine( string bankname, string clipname )
	{
		s_is_loadasync++;

		for( int i=0; i<s_bank[bankname].Count; i++ ) {
			if( clipname == s_banklist[bankname][i].name ) {
			
				if( s_banklist[bankname][i].has_loophead ) {
					string filePath = StringTable.Instance.GetBuiltInFilePath(
						"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname + "_head" );
					ResourceRequest rr = Resources.LoadAsync(filePath, typeof(AudioClip));
					yield return rr;
					AudioClip clip = rr.asset as AudioClip;
					m_clips.Add( bankname + "__" + s_banklist[bankname][i].name + "_head", clip );
					
					filePath = StringTable.Instance.GetBuiltInFilePath(
						"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname + "_loop" );
					rr = Resources.LoadAsync(filePath, typeof(AudioClip));
					yield return rr;
					clip = rr.asset as AudioClip;
					m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
				}
				else if( s_banklist[bankname][i].is_loop ) {
					string filePath = StringTable.Instance.GetBuiltInFilePath(
						"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname + "_loop" );
					ResourceRequest rr = Resources.LoadAsync(filePath, typeof(AudioClip));
					yield return rr;
					AudioClip clip = rr.asset as AudioClip;
					m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
				} else {
					string filePath = StringTable.Instance.GetBuiltInFilePath(
						"Sound/" + bankname + "/" + s_banklist[bankname][i].wavname );
					ResourceRequest rr = Resources.LoadAsync(filePath, typeof(AudioClip));
					yield return rr;
					AudioClip clip = rr.asset as AudioClip;
					m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
				}
				// Only the first entry with this clip name is loaded.
				break;
			}
		}

		s_is_loadasync--;
		yield break;
	}
		
	// AssetBundleからのロード
	public static void ReadClipsFromAssetBundle( string bankname, AssetBundle bundle )
	{
		if( s_instance == null ) {
			return;
		}

		if( s_bank.ContainsKey( bankname ) ) {
			for( int i=0; i<s_bank[bankname].Count; i++ ) {
				if( s_banklist[bankname][i].has_loophead ) {
					AudioClip clip = ( AudioClip )bundle.LoadAsset(
						s_banklist[bankname][i].wavname + "_head", typeof(AudioClip) );
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name + "_head", clip );
					
					clip = ( AudioClip )bundle.LoadAsset(
						s_banklist[bankname][i].wavname + "_loop", typeof(AudioClip) );
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
				}
				else if( s_banklist[bankname][i].is_loop ) {
					AudioClip clip = ( AudioClip )bundle.LoadAsset(
						s_banklist[bankname][i].wavname + "_loop", typeof(AudioClip) );
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
				} else {
					AudioClip clip = ( AudioClip )bundle.LoadAsset(
						s_banklist[bankname][i].wavname, typeof(AudioClip) );
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
				}
			}
		}
	}

	public static void ReadClipsFromAssetBundleAsync( string bankname, AssetBundle bundle )
	{
		if( s_instance == null ) {
			return;
		}

		if( s_bank.ContainsKey( bankname ) ) {
			s_instance.ReadClipsFromAssetBundleAsyncCall( bankname, bundle );
		}
	}

	private void ReadClipsFromAssetBundleAsyncCall( string bankname, AssetBundle bundle )
	{
		StartCoroutine( ReadClipsFromAssetBundleCoroutine( bankname, bundle ) );
	}

	private IEnumerator ReadClipsFromAssetBundleCoroutine( string bankname, AssetBundle bundle )
	{
		s_is_loadasync++;

		for( int i=0; i<s_bank[bankname].Count; i++ ) {
			if( s_banklist[bankname][i].has_loophead ) {
				AssetBundleRequest abr = bundle.LoadAssetAsync( s_banklist[bankname][i].wavname + "_head", typeof(AudioClip) );
				yield return abr;
				AudioClip clip = abr.asset as AudioClip;
				s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name + "_head", clip );
				
				abr = bundle.LoadAssetAsync( s_banklist[bankname][i].wavname + "_loop", typeof(AudioClip) );
				yield return abr;
				clip = abr.asset as AudioClip;
				s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
			}
			else if( s_banklist[bankname][i].is_loop ) {
				AssetBundleRequest abr = bundle.LoadAssetAsync( s_banklist[bankname][i].wavname + "_loop", typeof(AudioClip) );
				yield return abr;
				AudioClip clip = abr.asset as AudioClip;
				s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
			} else {
				AssetBundleRequest abr = bundle.LoadAssetAsync( s_banklist[bankname][i].wavname, typeof(AudioClip) );
				yield return abr;
				AudioClip clip = abr.asset as AudioClip;
				s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
			}
		}

		s_is_loadasync--;
		yield break;
	}

	// AssetBundleからのロード ClipName指定
	public static void ReadClipSingleFromAssetBundle( string bankname, string clipname, AssetBundle bundle )
	{
		if( s_instance == null ) {
			return;
		}

		if( s_instance.m_clips.ContainsKey( bankname + "__" + clipname ) ) {
			return;
		}

		if( s_bank.ContainsKey( bankname ) ) {
			for( int i=0; i<s_bank[bankname].Count; i++ ) {
				if( clipname == s_banklist[bankname][i].name ) {
					if( s_banklist[bankname][i].has_loophead ) {
						AudioClip clip = ( AudioClip )bundle.LoadAsset(
							s_banklist[bankname][i].wavname + "_head", typeof(AudioClip) );
						s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name + "_head", clip );
						
						clip = ( AudioClip )bundle.LoadAsset(
							s_banklist[bankname][i].wavname + "_loop", typeof(AudioClip) );
						s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
					}
					else if( s_banklist[bankname][i].is_loop ) {
						AudioClip clip = ( AudioClip )bundle.LoadAsset(
							s_banklist[bankname][i].wavname + "_loop", typeof(AudioClip) );
						s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
					} else {
						AudioClip clip = ( AudioClip )bundle.LoadAsset(
							s_banklist[bankname][i].wavname, typeof(AudioClip) );
						s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
					}
					break;
				}
			}
		}
	}

	public static void ReadClipSingleFromAssetBundleAsync( string bankname, string clipname, AssetBundle bundle )
	{
		if( s_instance == null ) {
			return;
		}
		
		if( s_instance.m_clips.ContainsKey( bankname + "__" + clipname ) ) {
			return;
		}
		
		if( s_bank.ContainsKey( bankname ) ) {
			s_instance.ReadClipSingleFromAssetBundleAsyncCall( bankname, clipname, bundle );
		}
	}
	
	private void ReadClipSingleFromAssetBundleAsyncCall( string bankname, string clipname, AssetBundle bundle )
	{
		StartCoroutine( s_instance.ReadClipSingleFromAssetBundleCoroutine( bankname, clipname, bundle ) );
	}
	
	/// <summary>
	/// Both exits decrement the counter, so IsLoadNow clears whether or not the clip name was
	/// found.
	/// </summary>
	private IEnumerator ReadClipSingleFromAssetBundleCoroutine( string bankname, string clipname, AssetBundle bundle )
	{
		s_is_loadasync++;

		for( int i=0; i<s_bank[bankname].Count; i++ ) {
			if( clipname == s_banklist[bankname][i].name ) {

				if( s_banklist[bankname][i].has_loophead ) {
					AssetBundleRequest abr = bundle.LoadAssetAsync(
						s_banklist[bankname][i].wavname + "_head", typeof(AudioClip) );
					yield return abr;
					AudioClip clip = abr.asset as AudioClip;
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name + "_head", clip );
				
					abr = bundle.LoadAssetAsync(
						s_banklist[bankname][i].wavname + "_loop", typeof(AudioClip) );
					yield return abr;
					clip = abr.asset as AudioClip;
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
				}
				else if( s_banklist[bankname][i].is_loop ) {
					AssetBundleRequest abr = bundle.LoadAssetAsync(
						s_banklist[bankname][i].wavname + "_loop", typeof(AudioClip) );
					yield return abr;
					AudioClip clip = abr.asset as AudioClip;
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
				} else {
					AssetBundleRequest abr = bundle.LoadAssetAsync(
						s_banklist[bankname][i].wavname, typeof(AudioClip) );
					yield return abr;
					AudioClip clip = abr.asset as AudioClip;
					s_instance.m_clips.Add( bankname + "__" + s_banklist[bankname][i].name, clip );
				}
				s_is_loadasync--;
				yield break;
			}
		}
		s_is_loadasync--;
		yield break;
	}

	// Clipを読み込まないBankの設定。
	public static void SetBankWithoutClip( string bank_name )
	{
		if( s_instance == null ) {
			return;
		}
		
		if( s_bank.ContainsKey( bank_name ) ) {
			if( s_instance.m_setbanks.Contains( bank_name ) ) {
				return;
			}
			s_instance.m_setbanks.Add( bank_name );
		}
	}
	/// <summary>
	/// Registers the bank and loads all its clips synchronously from Resources; a second call for
	/// the same bank returns early.
	/// </summary>
	public static void SetBank( string bank_name )
	{
		if( s_instance == null ) {
			return;
		}
		
		if( s_bank.ContainsKey( bank_name ) ) {
			if( s_instance.m_setbanks.Contains( bank_name ) ) {
				return;
			}
			s_instance.m_setbanks.Add( bank_name );
			ReadClipsFromResources( bank_name );
		}
	}

	/// <summary>
	/// Removes the entry's plain key and its _head and _loop keys if present; slots already playing
	/// keep the AudioClip assigned to them.
	/// </summary>
	public static void ClearSingleClip( string bank, string name )
	{
		if( s_instance == null ) {
			return;
		}

		if( s_bank.ContainsKey( bank ) ) {
			if( s_instance.m_clips.ContainsKey( bank + "__" + name ) ) {
				s_instance.m_clips.Remove( bank + "__" + name );
			}
			if( s_instance.m_clips.ContainsKey( bank + "__" + name + "_head" ) ) {
				s_instance.m_clips.Remove( bank + "__" + name + "_head" );
			}
			if( s_instance.m_clips.ContainsKey( bank + "__" + name + "_loop" ) ) {
				s_instance.m_clips.Remove( bank + "__" + name + "_loop" );
			}
		}
	}

	/// <summary>
	/// Unregisters the bank so SetBank can load it again, then drops every loaded clip of it.
	/// </summary>
	public static void ClearBank( string bank_name )
	{
		if( s_instance == null ) {
			return;
		}

		s_instance.m_setbanks.RemoveAll( (string s) => { return s == bank_name; } );

		s_instance.ClearBankLocal( bank_name );
	}

	private void ClearBankLocal( string bank_name )
	{
		// Keys are collected first because removing from a Dictionary while enumerating it throws.
		if( s_bank.ContainsKey( bank_name ) ) {
			// 同じ頭がついたものを抽出
			List<string> list = new List<string>();
			foreach( KeyValuePair<string, AudioClip> data in m_clips ) {
				if( data.Key.StartsWith( bank_name + "__" ) ) {
					list.Add( data.Key );
				}
			}
			// 該当するAudioClipを削除
			foreach( string key in list ) {
				m_clips.Remove( key );
			}
		}
	}


	// ID版
	public static bool IsPlaying( int play_id )
	{
		if( s_instance == null ) {
			return false;
		}
		
		//call member
		int id = play_id & (int)PlayID.MASK;

		if( 0 > id || s_instance.m_source.Count <= id ) {
			return false;
		}

		// Compares counters only; the slot index was taken by the mask above.
		if( ( s_instance.m_playinfo[id].playid >> (int)PlayID.SHIFT) != ( play_id >> (int)PlayID.SHIFT ) ) {
			return false;
		}

		for( int i=0; i<s_instance.m_playinfo.Count; i++ ) {
			if( ( s_instance.m_playinfo[i].playid >> (int)PlayID.SHIFT ) == ( play_id >> (int)PlayID.SHIFT ) ) {
				if( s_instance.m_source[i].isPlaying ) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Stops every slot sharing the id's counter. Slots whose entry has a release time fade out
	/// through Update; the others stop at once.
	/// </summary>
	public static void Stop( int play_id )
	{
		if( s_instance == null ) {
			return;
		}
		//call member
		int id = play_id & (int)PlayID.MASK;
		
		if( 0 > id || s_instance.m_source.Count <= id ) {
			return;
		}
		
		if( ( s_instance.m_playinfo[id].playid >> (int)PlayID.SHIFT) != ( play_id >> (int)PlayID.SHIFT ) ) {
			return;
		}

		for( int i=0; i<s_instance.m_playinfo.Count; i++ ) {
			if( ( s_instance.m_playinfo[i].playid >> (int)PlayID.SHIFT ) == ( play_id >> (int)PlayID.SHIFT ) ) {
				if( s_instance.m_playinfo[i].bank != null && s_instance.m_playinfo[i].bank.release > 0.0f ) {
					// A negative inout_time starts the release ramp in Update; release 0.3 gives
					// -0.3.
					s_instance.m_playinfo[i].inout_time = -1.0f * s_instance.m_playinfo[i].bank.release;
					s_instance.m_playinfo[i].inout_nowtime = 0.0f;
				} else {
					s_instance.m_source[i].Stop();
				}
			}
		}
	}

	// 名称版
	public static void Stop( string bank, string name )
	{
		if( s_instance == null ) {
			return;
		}

		Bank b = s_bank[bank][name];
		foreach( PlayInfo p in s_instance.m_playinfo ) {
			if( p.bank == b ) {
				p.source.Stop();
			}
		}
	}

	// 名称版(playid版との互換、killsでやるとプレイIDをみて止めてもらうので //都合が悪い。
	public static void Stop( string bankname, string name, int play_id )
	{
		if( s_instance == null ) {
			return;
		}
		//call member
		int id = play_id & (int)PlayID.MASK;
		
		if( 0 > id || s_instance.m_source.Count <= id ) {
			return;
		}

		if( s_instance.m_playinfo[id].bankname == bankname &&
			s_instance.m_playinfo[id].bank != null &&
			s_instance.m_playinfo[id].bank.name == name ) {

			Stop( play_id );
		}
	}
	
	// ここでResources.Loadはしない、あくまでClipの取得のみ
	public static int Play( string bank, string name )
	{
		return PlayDelayed( bank, name, 0.0f, false );
	}
	/// <summary>
	/// For loop-head entries plays only the loop body without its head; other entries play as Play
	/// does.
	/// </summary>
	public static int PlayLoopOnly( string bank, string name )
	{
		return PlayDelayed( bank, name, 0.0f, true );
	}

	/// <summary>
	/// delay_time is in seconds before the start. The loaded check uses the plain key, which for
	/// loop-head entries is the loop body loaded alongside the head.
	/// </summary>
	public static int PlayDelayed( string bank, string name, float delay_time, bool loop_only = false )
	{
		if( s_instance == null ) {
			return -1;
		}
		//call member
		if( !s_instance.m_clips.ContainsKey( bank + "__" + name ) ) {
			return -1;
		}
		
		return s_instance.Play( bank, name, delay_time, loop_only );
	}


	/// <summary>
	/// A loop-head entry takes two slots: the head plays once after delay_time and the loop body
	/// starts after delay_time plus the head's length minus the overlap. If either slot cannot be
	/// had the result is -1.
	/// </summary>
	private int Play( string bankname, string name, float delay_time, bool loop_only = false )
	{
		Bank bank = s_bank[bankname][name];
		int ret;
		if( bank.has_loophead ) {
			AudioSource audio;
			float head_duration = 0.0f;

			if( !loop_only ) {
				ret = GetSource( bank.voice_limit_id, bank.priority );
				if( ret == -1 ) {
					return -1;
				}
				audio = m_source[ret];
				audio.clip = m_clips[ bankname + "__" + name + "_head" ];
				
				// A 2.0 s head at 44100 Hz with 1152 samples gives 2.0 - 0.0261 = 1.9739 s, so the
				// loop starts just before the head ends.
				head_duration = (float)(audio.clip.length - m_loop_delay_block/audio.clip.frequency);
				SetPlayParameter( ret, bank, bankname );
				// Set after SetPlayParameter, which applies the entry's is_loop, so the head never
				// loops.
				audio.loop = false;
				audio.PlayDelayed( delay_time );
			}

			ret = GetSource( bank.voice_limit_id, bank.priority );
			if( ret == -1 ) {
				return -1;
			}
			audio = m_source[ret];
			audio.clip = m_clips[ bankname + "__" + name ];
			if( !loop_only ) {
				// Undoes the head's counter increment so the loop slot gets the same counter. With
				// s_call_count 11, the head in slot 3 gets playid 3|(12<<8)=3075, the count drops
				// back to 11, and the loop in slot 5 gets 3077. Stop and IsPlaying then treat both
				// slots as one sound.
				s_call_count--;
			}
			SetPlayParameter( ret, bank, bankname );
			audio.PlayDelayed( delay_time + head_duration );
			
		} else {
			ret = GetSource( bank.voice_limit_id, bank.priority );
			if( ret == -1 ) {
				return -1;
			}
			
			AudioSource audio = m_source[ret];
			audio.clip = m_clips[ bankname + "__" + name ];
			SetPlayParameter( ret, bank, bankname );
			audio.PlayDelayed( delay_time );
		}
		// The counter was just incremented in SetPlayParameter, so this equals the slot's playid;
		// for loop-head sounds it names the loop slot.
		return ret | ( s_call_count << (int)PlayID.SHIFT );
	}
		
	/// <summary>
	/// Binds an entry to a slot: records it for the limit and fade logic, issues the new playid,
	/// and sets pan, pitch, loop, volume, attack and filters. It also clears any slot fade left
	/// from the previous sound.
	/// </summary>
	private void SetPlayParameter( int slot_id, Bank b, string bankname )
	{
		// Restores slot order, since GetSource may have left m_playinfo sorted by start time and
		// m_playinfo[slot_id] must be this slot.
		m_playinfo.Sort( // 必ずするしかないかな・・・
		               delegate( PlayInfo fst, PlayInfo scd )
		               {
			return fst.id - scd.id;
		}
		               );
		
		AudioSource audio = m_source[ slot_id ];
		PlayInfo player = m_playinfo[ slot_id ];

		player.bank = b;
		player.bankname = bankname;
		player.start_time = Time.time;
		s_call_count++;
		player.playid = slot_id | ( s_call_count << (int)PlayID.SHIFT );

		audio.panStereo = b.pan;
		if( b.is_pitch ) {
			// Random pitch between the two limits, for example anywhere from 0.9 to 1.1.
			audio.pitch = UnityEngine.Random.Range( b.pitch_down, b.pitch_up );
		} else {
			audio.pitch = 1.0f;
		}
		if( b.is_loop ) {
			audio.loop = true;
		} else {
			audio.loop = false;
		}
		audio.volume = CalcVolume( b );
		// With an attack the slot starts silent and Update raises the volume.
		if( b.attack > 0.0f ) {
			player.inout_time = b.attack;
			player.inout_nowtime = 0.0f;
			audio.volume = 0.0f;
		} else {
			player.inout_time = 0.0f;
			player.inout_nowtime = 0.0f;
		}
		player.localfade_time = 0.0f;
		player.localfade_nowtime = 0.0f;
		
		// Filter components exist only when m_is_use_filter is set, so GetComponent finds them
		// here; an unknown filter group name throws.
		if( m_is_use_filter && !string.IsNullOrEmpty(b.filter_group) ) {
			Filter f = m_filter[ b.filter_group ];
			
			if( ( f.filter_flag & (int)FilterFlag.LOWPASS ) != 0 ) {
				AudioLowPassFilter lp = audio.gameObject.GetComponent<AudioLowPassFilter>();
				lp.cutoffFrequency = f.param_int[ "lp_cutoff_freq" ];
				lp.lowpassResonanceQ = f.param_float[ "lp_resonanceq" ];
				lp.enabled = true;
			} else {
				AudioLowPassFilter lp = audio.gameObject.GetComponent<AudioLowPassFilter>();
				lp.enabled = false;
			}
			
			if( ( f.filter_flag & (int)FilterFlag.HIGHPASS ) != 0 ) {
				AudioHighPassFilter hp = audio.gameObject.GetComponent<AudioHighPassFilter>();
				hp.cutoffFrequency = f.param_int[ "hp_cutoff_freq" ];
				hp.highpassResonanceQ = f.param_float[ "hp_resonanceq" ];
				hp.enabled = true;
			} else {
				AudioHighPassFilter hp = audio.gameObject.GetComponent<AudioHighPassFilter>();
				hp.enabled = false;
			}
			
			if( ( f.filter_flag & (int)FilterFlag.ECHO ) != 0 ) {
				AudioEchoFilter echo = audio.gameObject.GetComponent<AudioEchoFilter>();
				echo.decayRatio = f.param_float[ "ec_decayratio" ];
				echo.delay = f.param_int[ "ec_delay" ];
				echo.dryMix = f.param_float[ "ec_drymix" ];
				echo.wetMix = f.param_float[ "ec_wetmix" ];
				echo.enabled = true;
			} else {
				AudioEchoFilter echo = audio.gameObject.GetComponent<AudioEchoFilter>();
				echo.enabled = false;
			}
			
			if( ( f.filter_flag & (int)FilterFlag.DISTORTION ) != 0 ) {
				AudioDistortionFilter distortion = audio.gameObject.GetComponent<AudioDistortionFilter>();
				distortion.distortionLevel = f.param_float[ "dt_level" ];
				distortion.enabled = true;
			} else {
				AudioDistortionFilter distortion = audio.gameObject.GetComponent<AudioDistortionFilter>();
				distortion.enabled = false;
			}
			// A preset is applied in preference to detail settings; detail settings switch the
			// filter to the User preset.
			if( ( f.filter_flag & (int)FilterFlag.REVERB_PRESET ) != 0 ) {
				AudioReverbFilter reverb = audio.gameObject.GetComponent<AudioReverbFilter>();
				reverb.reverbPreset = GetReverbFilter( f.param_string[ "rp_preset" ] );
				reverb.enabled = true;
			} else if( ( f.filter_flag & (int)FilterFlag.REVERB_DETAIL ) != 0 ) {
				AudioReverbFilter reverb = audio.gameObject.GetComponent<AudioReverbFilter>();
				reverb.decayHFRatio = f.param_float[ "rd_decay_hfratio" ];
				reverb.decayTime = f.param_float[ "rd_decay_time" ];
				reverb.density = f.param_float[ "rd_density" ];
				reverb.diffusion = f.param_float[ "rd_diffusion" ];
				reverb.dryLevel = f.param_float[ "rd_dry_level" ];
				reverb.hfReference = f.param_float[ "rd_hfreference" ];
				reverb.lfReference = f.param_float[ "rd_lfreference" ];
				reverb.reflectionsDelay = f.param_float[ "rd_refdelay" ];
				reverb.reflectionsLevel = f.param_float[ "rd_reflevel" ];
				reverb.reverbDelay = f.param_float[ "rd_reverb_delay" ];
				reverb.reverbLevel = f.param_float[ "rd_reverb_level" ];
				reverb.reverbPreset = AudioReverbPreset.User;
				reverb.room = f.param_float[ "rd_room" ];
				reverb.roomHF = f.param_float[ "rd_room_hf" ];
				reverb.roomLF = f.param_float[ "rd_room_lf" ];
				reverb.enabled = true;
			} else {
				AudioReverbFilter reverb = audio.gameObject.GetComponent<AudioReverbFilter>();
				reverb.enabled = false;
			}
			
			if( ( f.filter_flag & (int)FilterFlag.CHORUS ) != 0 ) {
				AudioChorusFilter chorus = audio.gameObject.GetComponent<AudioChorusFilter>();
				chorus.delay = f.param_float[ "ch_delay" ];
				chorus.depth = f.param_float[ "ch_depth" ];
				chorus.dryMix = f.param_float[ "ch_drymix" ];
				chorus.rate = f.param_float[ "ch_rate" ];
				chorus.wetMix1 = f.param_float[ "ch_wetmix1" ];
				chorus.wetMix2 = f.param_float[ "ch_wetmix2" ];
				chorus.wetMix3 = f.param_float[ "ch_wetmix3" ];
				chorus.enabled = true;
			} else {
				AudioChorusFilter chorus = audio.gameObject.GetComponent<AudioChorusFilter>();
				chorus.enabled = false;
			}
		}
		// Copies the entry priority to the AudioSource; GetSource compares the entry's own
		// priority, not this value.
		audio.priority = b.priority;
	}
	
	/// <summary>
	/// Matches the name against AudioReverbPreset member names such as Cave; an unmatched name is
	/// logged and gives Off.
	/// </summary>
	private static AudioReverbPreset GetReverbFilter( string filter_name )
	{
		foreach( AudioReverbPreset preset in Enum.GetValues( typeof(AudioReverbPreset) ) ) {
			if( preset.ToString( "g" ) == filter_name ) {
				return preset;
			}
		}
		
		Debug.Log( "Error! GetReverbFilter through " + filter_name );
		return AudioReverbPreset.Off;
	}
	
	// @param float 0-1.0
	public static void SetMasterVolume( float master_vol )
	{
		if( s_instance == null ) {
			return;
		}

		if( master_vol > 1.0f || master_vol < 0.0f ) {
			return;
		}

		s_instance.m_standard_volume = master_vol;
		
		RecalcVolume();
	}

	public static float GetMasterVolume()
	{
		return s_instance.m_standard_volume;
	}
	
	/// <summary>
	/// Snapshots slot volumes, then Update lowers them to zero over fade_time and stops every slot;
	/// negative times are ignored.
	/// </summary>
	public static void FadeOut( float fade_time )
	{
		if( s_instance == null ) {
			return;
		}

		if( fade_time < 0.0f ) {
			return;
		}
		
		s_instance.m_state = State.FADEOUT;
		s_instance.m_end_fadetime = fade_time;
		s_instance.m_now_fadetime = 0.0f;
		
		s_instance.SetFadeOutStart();
	}
	
	/// <summary>
	/// Silences every slot and records its volume, then Update raises the slots back to it over
	/// fade_time.
	/// </summary>
	public static void FadeIn( float fade_time )
	{
		if( s_instance == null ) {
			return;
		}

		if( fade_time < 0.0f ) {
			return;
		}

		s_instance.m_state = State.FADEIN;
		s_instance.m_end_fadetime = fade_time;
		s_instance.m_now_fadetime = 0.0f;
		
		s_instance.SetFadeInStart();
	}
	
	/// <summary>
	/// Requires an exact playid match. For a looping entry it also fades every other slot holding
	/// an entry with the same clip name.
	/// </summary>
	public static void FadeInSlot( float fade_time, int play_id )
	{
		if( s_instance == null ) {
			return;
		}

		if( fade_time < 0.0f ) {
			return;
		}

		int id = play_id & (int)PlayID.MASK;

		// 配列の長さを超えている。
		if( id < 0 || id >= s_instance.m_source.Count ) {
			return;
		}

		if( s_instance.m_playinfo[id].playid != play_id ) {
			return;
		}
		
		if( s_instance.m_playinfo[id].bank != null && s_instance.m_playinfo[id].bank.is_loop ) {
			for( int i=0; i<s_instance.m_slot_num; i++ ) {
				if( i == id ) {
					continue;
				}
				if( s_instance.m_playinfo[i].bank == null ) {
					continue;
				}
				if( s_instance.m_playinfo[i].bank.name == s_instance.m_playinfo[id].bank.name ) {
					s_instance.m_playinfo[i].localfade_time = fade_time;
					s_instance.m_playinfo[i].localfade_nowtime = 0.0f;
				}				
			}
		}
		
		s_instance.m_playinfo[id].localfade_time = fade_time;
		s_instance.m_playinfo[id].localfade_nowtime = 0.0f;
	}

	/// <summary>
	/// Same matching as FadeInSlot; the negative fade time makes Update lower the slot to zero and
	/// then stop it.
	/// </summary>
	public static void FadeOutSlot( float fade_time, int play_id )
	{
		if( s_instance == null ) {
			return;
		}
		
		if( fade_time < 0.0f ) {
			return;
		}
		
		int id = play_id & (int)PlayID.MASK;
		
		// 配列の長さを超えている。
		if( id < 0 || id >= s_instance.m_source.Count ) {
			return;
		}

		if( s_instance.m_playinfo[id].playid != play_id ) {
			return;
		}

		if( s_instance.m_playinfo[id].bank != null && s_instance.m_playinfo[id].bank.is_loop ) {
			for( int i=0; i<s_instance.m_slot_num; i++ ) {
				if( i == id ) {
					continue;
				}
				if( s_instance.m_playinfo[i].bank == null ) {
					continue;
				}
				if( s_instance.m_playinfo[i].bank.name == s_instance.m_playinfo[id].bank.name ) {
					s_instance.m_playinfo[i].localfade_time = -fade_time;
					s_instance.m_playinfo[i].localfade_nowtime = 0.0f;
				}				
			}
		}
				
		s_instance.m_playinfo[id].localfade_time = -fade_time;
		s_instance.m_playinfo[id].localfade_nowtime = 0.0f;
	}
	
	/// <summary>
	/// Clamps to -1 to 1 (1.5 becomes 1) and pans only the slot named by the id.
	/// </summary>
	public static void Pan( float pan_param, int play_id )
	{
		if( s_instance == null ) {
			return;
		}

		int id = play_id & (int)PlayID.MASK;
		
		// 配列の長さを超えている。
		if( id < 0 || id >= s_instance.m_source.Count ) {
			return;
		}

		if( s_instance.m_playinfo[id].playid != play_id ) {
			return;
		}
	
		if( pan_param < -1.0f ) {
			pan_param = -1.0f;
		} else if( pan_param > 1.0f ) {
			pan_param = 1.0f;
		}
		s_instance.m_playinfo[id].source.panStereo = pan_param;
	}
	
	/// <summary>
	/// Stops every slot at once, with no release ramp.
	/// </summary>
	public static void StopAll()
	{
		if( s_instance == null ) {
			return;
		}
		
		foreach( AudioSource src in s_instance.m_source ) {
			src.Stop();
		}
	}
	
	public static void PauseAll()
	{
		if( s_instance == null ) {
			return;
		}
		
		foreach( AudioSource src in s_instance.m_source ) {
			src.Pause();
		}
	}
	
	/// <summary>
	/// Calls Play on every slot, including slots that were stopped rather than paused.
	/// </summary>
	public static void RestartAll()
	{
		if( s_instance == null ) {
			return;
		}
		
		foreach( AudioSource src in s_instance.m_source ) {
			src.Play();
		}
	}
	
	/// <summary>
	/// tmp_volume keeps the level each slot returns to when the fade-in finishes.
	/// </summary>
	private void SetFadeInStart()
	{

		foreach( PlayInfo p in m_playinfo ) {
			p.tmp_volume = p.source.volume;
			p.source.volume = 0.0f;
		}
	}
	
	/// <summary>
	/// rate rises from 0 to 1: 0.25 s into a 1 s fade, a slot with saved volume 0.8 plays at 0.2.
	/// </summary>
	private void UpdateFadeIn()
	{
		float rate = m_now_fadetime / m_end_fadetime;

		foreach( PlayInfo p in m_playinfo ) {
			if( p.is_dirty ) {
				p.source.volume *= rate;
			} else {
				p.source.volume = p.tmp_volume * rate;
			}
			p.is_dirty = true;
		}
	}
	
	private void SetFadeOutStart()
	{
		foreach( PlayInfo p in m_playinfo ) {
			p.tmp_volume = p.source.volume;
		}
	}
	
	/// <summary>
	/// rate falls from 1 to 0: 0.25 s into a 1 s fade gives 0.75 of the saved volume.
	/// </summary>
	private void UpdateFadeOut()
	{
		float rate = 1 - m_now_fadetime / m_end_fadetime;

		foreach( PlayInfo p in m_playinfo ) {
			if( p.is_dirty ) {
				p.source.volume *= rate;
			} else {
				p.source.volume = p.tmp_volume * rate;
			}
			p.is_dirty = true;
		}
	}

	/// <summary>
	/// Entry volume times master times each of the entry's category volumes, e.g. 0.8 * 1.0 * 0.5 =
	/// 0.4; a null entry yields the master volume.
	/// </summary>
	private float CalcVolume( Bank b )
	{
		if( b != null ) {
			float vol = b.volume * m_standard_volume;
			foreach( int id in b.category ) {
				vol *= m_category_vol[id];
			}
			return vol;
		} else {
			return m_standard_volume;
		}
	}

	// slot限と、ボイス限を見る
	private int GetSource( int limit_id, int prio )
	{
		// ボイスリミットの判定。
		int click_limit = 0;
		int limit;

		// 全体制限
		if( limit_id == -1 ) {
			// Without a group, the limit is the slot count and every playing slot counts towards
			// it.
			limit = m_playinfo.Count;
			for( int i=0; i<m_source.Count; i++ ) {
				if( m_source[ i ].isPlaying ) {
					click_limit++;
				}
			}
		} else { // Voice Limit
			limit = m_limit_num[ limit_id ];
			
			m_playinfo.Sort( // 必ずするしかないかな・・・
			               delegate( PlayInfo a, PlayInfo b )
			               {
				return a.id - b.id;
			}
			               );

			// Idle slots lose their entry here, so the later replacement scan skips them through
			// its null check.
			for( int i=0; i<m_source.Count; i++ ) {
				if( m_source[i].isPlaying ) {
					if( m_playinfo[i].bank != null && m_playinfo[i].bank.voice_limit_id == limit_id ) {
						click_limit++;
					}
				} else {
					m_playinfo[i].bank = null;
				}
			}
		}


		// slotに余裕がある。
		if( click_limit < limit ) {
			// Even under a group limit, every slot may be busy with other sounds, so the code
			// falls through to replacement.
			for( int i=0; i<m_source.Count; i++ ) {
				if( !m_source[i].isPlaying ) {
					return i;
				}
			}
			// 余裕がないけどリミットはかかってないなら、優先度で選択。
			m_playinfo.Sort( // 必ずするしかないかな・・・
			               delegate( PlayInfo a, PlayInfo b )
			               {
				// Sorted oldest first, comparing start_time in whole milliseconds.
				return (int)(a.start_time*1000.0f) - (int)(b.start_time*1000.0f);
			}
			               );
			for( int i=0; i<m_source.Count; i++ ) {
				// A playing entry with a smaller priority value than the request is replaced; a
				// playing priority 3 loses to a request of 5.
				if( m_playinfo[i].bank.priority < prio ) {
					// Returns the slot id rather than the sorted position, since the list is now
					// in start-time order.
					return m_playinfo[i].id;
				}
				// 同じPriorityで、firstがtrueでなない方（再生中の方）停止する。
				if( m_playinfo[i].bank.priority == prio && !m_playinfo[i].bank.is_first ) {
					return m_playinfo[i].id;
				}
			}
		// slotに余裕がないケース、※click_limitならば、playinfo.countのみ。
		} else {
			// 余裕がないけどリミットはかかってるパターン、ここで古い方を選んで止める
			m_playinfo.Sort( // 必ずするしかないかな・・・
			               delegate( PlayInfo a, PlayInfo b )
			               {
				return (int)(a.start_time*1000.0f) - (int)(b.start_time*1000.0f);
			}
			               );
			for( int i=0; i<m_source.Count; i++ ) {
				if( m_playinfo[i].bank != null && m_playinfo[i].bank.voice_limit_id == limit_id ) {
					if( m_playinfo[i].bank.priority < prio ) {
						return m_playinfo[i].id;
					}
					// 同じPriorityで、firstがtrueでなない方（再生中の方）停止する。
					if( m_playinfo[i].bank.priority == prio && !m_playinfo[i].bank.is_first ) {
						return m_playinfo[i].id;
					}
				}
			}
		}
		// 再生しない結論。
		m_playinfo.Sort( // 必ずするしかないかな・・・
		               delegate( PlayInfo fst, PlayInfo scd )
		               {
			return fst.id - scd.id;
		}
		               );

		return -1;
	}
	
	/// <summary>
	/// Skips slots with no entry and slots mid ramp or fade, which recompute from CalcVolume on
	/// each Update anyway.
	/// </summary>
	private static void RecalcVolume()
	{
		for( int i=0; i<s_instance.m_source.Count; i++ ) {
			PlayInfo ref_info = s_instance.m_playinfo[i];
			if( ref_info.inout_time == 0.0f && ref_info.localfade_time == 0.0f && ref_info.bank != null ) {
				s_instance.m_source[i].volume = s_instance.CalcVolume( ref_info.bank );
			}
		}
	}



	////////////// 
	// ForPlayerから
	////////////// 
	public static List<string> ForPlayerGetBankNameList()
	{
		// All defined banks, whether or not their clips are loaded.
		return s_instance.GetBankNameListLocal();
	}
	private List<string> GetBankNameListLocal()
	{
		List<string> ret = new List<string>();
		foreach( KeyValuePair<string,Dictionary<string, Bank>> temp in s_bank ) {
			ret.Add( temp.Key );
		}

		return ret;
	}
	
	public static List<string> ForPlayerGetClipNameList()
	{
		return s_instance.GetClipNameListLocal();
	}
	/// <summary>
	/// Lists every entry of the set banks as bank__clip, whether or not its clip is loaded.
	/// </summary>
	private List<string> GetClipNameListLocal()
	{
		List<string> ret = new List<string>();
		Debug.Log ( "m_clips count:" + m_clips.Count );
		foreach( string bank in m_setbanks ) {
			foreach( KeyValuePair<string, Bank> b in s_bank[bank] ) {
				ret.Add( bank + "__" + b.Key );
			}
		}

		return ret;
	}
	
	public static List<string> ForPlayerGetLoadedBankNameList()
	{
		return s_instance.GetLoadedBankNameListLocal();
	}
	private List<string> GetLoadedBankNameListLocal()
	{
		return new List<string>( m_setbanks );
	}
	
	public static int ForPlayerGetAudioSourceNum()
	{
		return s_instance.m_source.Count;
	}

	public static int ForPlayerGetBankItemNum( string bankname )
	{
		return s_banklist[bankname].Count;
	}

	public static AudioSource ForPlayerGetAudioSource( int id )
	{
		return s_instance.m_source[id];
	}
	public static string ForPlayerGetPlayingBankName( int id )
	{
		return s_instance.m_playinfo[id].bank.name;
	}
	/// <summary>
	/// Composite names are split at the first "__": "SE__Jump" gives bank SE and clip Jump. Every
	/// ForPlayerGetBankInfo method does the same and throws for a name without "__" or an unknown
	/// bank or clip.
	/// </summary>
	public static int ForPlayerGetBankInfoNum( string name )
	{
		int index = name.IndexOf( "__" );

		return s_bank[name.Substring( 0, index )][name.Substring( index+2 )].num;
	}
	public static string ForPlayerGetBankInfoWavName( string name )
	{
		int index = name.IndexOf( "__" );
		
		return s_bank[name.Substring( 0, index )][name.Substring( index+2 )].wavname;
	}
	public static float ForPlayerGetBankInfoVolume( string name )
	{
		int index = name.IndexOf( "__" );
		
		return s_bank[name.Substring( 0, index )][name.Substring( index+2 )].volume;
	}
	public static float ForPlayerGetBankInfoPan( string name )
	{
		int index = name.IndexOf( "__" );
		
		return s_bank[name.Substring( 0, index )][name.Substring( index+2 )].pan;
	}
	public static float ForPlayerGetBankInfoPitchDown( string name )
	{
		int index = name.IndexOf( "__" );
		
		return s_bank[name.Substring( 0, index )][name.Substring( index+2 )].pitch_down;
	}
	public static float ForPlayerGetBankInfoPitchUp( string name )
	{
		int index = name.IndexOf( "__" );
		
		return s_bank[name.Substring( 0, index )][name.Substring( index+2 )].pitch_up;
	}
	public static bool ForPlayerGetBankInfoIsLoop( string name )
	{
		int index = name.IndexOf( "__" );
		
		return s_bank[name.Substring( 0, index )][name.Substring( index+2 )].is_loop;
	}
	public static bool ForPlayerGetBankInfoHasLoophead( string name )
	{
		int index = name.IndexOf( "__" );
		
		return s_bank[name.Substring( 0, index )][name.Substring( index+2 )].has_loophead;
	}
	public static float ForPlayerGetBankInfoAttack( string name )
	{
		int index = name.IndexOf( "__" );
		
		return s_bank[name.Substring( 0, index )][name.Substring( index+2 )].attack;
	}
	public static float ForPlayerGetBankInfoRelease( string name )
	{
		int index = name.IndexOf( "__" );
		
		return s_bank[name.Substring( 0, index )][name.Substring( index+2 )].release;
	}
	public static string ForPlayerGetBankInfoFilterGroup( string name )
	{
		int index = name.IndexOf( "__" );
		
		return s_bank[name.Substring( 0, index )][name.Substring( index+2 )].filter_group;
	}
	public static string ForPlayerGetBankInfoComment( string name )
	{
		int index = name.IndexOf( "__" );
		
		return s_bank[name.Substring( 0, index )][name.Substring( index+2 )].comment;
	}
	public static string ForPlayerGetBankInfoVoiceLimit( string name )
	{
		int index = name.IndexOf( "__" );
		
		return s_bank[name.Substring( 0, index )][name.Substring( index+2 )].voice_limit;
	}
	public static int ForPlayerGetBankInfoPriority( string name )
	{
		int index = name.IndexOf( "__" );
		
		return s_bank[name.Substring( 0, index )][name.Substring( index+2 )].priority;
	}
	public static bool ForPlayerGetBankInfoIsFirst( string name )
	{
		int index = name.IndexOf( "__" );
		
		return s_bank[name.Substring( 0, index )][name.Substring( index+2 )].is_first;
	}
	/// <summary>
	/// Maps each category id back to its name and joins them with a trailing comma, e.g.
	/// "BGM,Voice,".
	/// </summary>
	public static string ForPlayerGetBankInfoCategory( string name )
	{
		int index = name.IndexOf( "__" );
		string ret = String.Empty;

		foreach( int id in s_bank[name.Substring( 0, index )][name.Substring( index+2 )].category ) {
			foreach( KeyValuePair<string,int> p in s_instance.m_category_id ) {
				if( p.Value == id ) {
					ret = ret + p.Key + ",";
					break;
				}
			}
		}
		
		return ret;
	}	
	
	/// <summary>
	/// Splits the composite name and plays it; a null or empty name returns -1.
	/// </summary>
	public static int ForPlayerPlaySoundPlayer( string name )
	{
		if( String.IsNullOrEmpty( name ) ) {
			return -1;
		}
		int index = name.IndexOf( "__" );

		int ret = Play( name.Substring( 0, index ), name.Substring( index+2 ) );
		return ret;
	}

	/// <summary>
	/// Stops every slot playing the entry immediately.
	/// </summary>
	public static void ForPlayerStopSoundPlayer( string name )
	{
		if( String.IsNullOrEmpty( name ) ) {
			return;
		}

		int index = name.IndexOf( "__" );
		
		Stop( name.Substring( 0, index ), name.Substring( index+2 ) );
	}

/// <summary>
/// Changes the head/loop overlap for later plays; sounds already scheduled keep their timing.
/// </summary>
public static void ForPlayerSetDelayBlock( float block )
	{
		s_instance.m_loop_delay_block = block;
	}

}
