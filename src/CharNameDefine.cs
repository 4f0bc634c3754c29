/// <summary>
/// Collects the Japanese display labels for characters as compile-time string constants, so every
/// use site gets the literal inlined. Variant forms of one character are separate constants that
/// differ only by an added qualifier, usually after a colon that is full-width in some values and
/// ASCII in others, so code must compare against the exact constant rather than build the text
/// itself.
/// </summary>
internal static class CharNameDefine
{
	public const string GOKU = "孫悟空";
	/// <summary>
	/// Base label only; the childhood and youth variants further down add a full-width colon and
	/// qualifier, so neither compares equal to this value.
	/// </summary>
	public const string GOHAN= "孫悟飯";
	public const string GOTEN= "孫悟天";
	/// <summary>
	/// KID_VEGETA, KING_VEGETA and VEGETA_BR all begin with this text, so a prefix test for VEGETA
	/// matches all four.
	/// </summary>
	public const string VEGETA= "ベジータ";
	public const string VIDEL= "ビーデル";
	public const string GOTENKS= "ゴテンクス";
	public const string GREAT_SAIYAMAN = "グレートサイヤマン";
	public const string KULILIN= "クリリン";
	public const string ANDROID18= "人造人間18号";
	public const string MASTER_ROSHI= "亀仙人";
	public const string YAMUCHA= "ヤムチャ";
	public const string TENSHINHAN= "天津飯";
	public const string OOLONG= "ウーロン";
	public const string MR_SATAN= "ミスター・サタン";
	/// <summary>
	/// Shares only its trailing characters with INNOCENT_BOO; the two are separate labels that
	/// never compare equal.
	/// </summary>
	public const string MR_BOO= "ミスター・ブウ";
	public const string RADITZ= "ラディッツ";
	public const string PICCOLO= "ピッコロ";
	public const string BARDOCK= "バーダック";
	public const string BEERUS= "ビルス";
	/// <summary>
	/// Written with a full-size イ, whereas WHIS_BR uses a small ィ, so removing the ':Br' suffix
	/// from WHIS_BR does not give this value.
	/// </summary>
	public const string WHIS = "ウイス";
	public const string KIBITO_KAI= "キビト神";
	public const string DENDE= "デンデ";
	public const string ORACLE_FISH= "予言魚";
	public const string EAST_SUPREME_KAI = "東の界王神";
	public const string KIBITO= "キビト";
	public const string OLD_KAI = "老界王神";
	/// <summary>
	/// This and the next three labels are identical apart from their first character.
	/// </summary>
	public const string EAST_KAI = "東の界王";
	public const string WEST_KAI = "西の界王";
	public const string SAOUTH_KAI = "南の界王";
	public const string NORTH_KAI = "北の界王";
	public const string BUBBLES= "バブルス";
	public const string GRAND_KAI= "大界王";
	public const string KAMISAMA= "神様";
	public const string MR_POPO = "ミスター・ポポ";
	public const string TRUNKS = "トランクス";
	public const string KING_VEGETA = "ベジータ王";
	public const string BULMA = "ブルマ";
	public const string MAI = "マイ";
	public const string DR_BRIEF = "ブリーフ博士";
	public const string MRS_BRIEF = "ブルマの母";
	public const string CHIAOTZU = "餃子";
	public const string EMPEROR_PILAF = "ピラフ";
	public const string SHU = "シュウ";
	public const string TARBLE = "ターブル";
	public const string NAPPA = "ナッパ";
	public const string FRIEZA = "フリーザ";
	public const string CHAMPA = "シャンパ";
	public const string VADOS = "ヴァドス";
	public const string BIBIS = "ビビス";
	public const string BARDOCK_XENO = "バーダック：ゼノ";
	/// <summary>
	/// CELL_JR begins with this same text, so a prefix test against CELL also matches CELL_JR.
	/// </summary>
	public const string CELL = "セル";
	public const string HIT = "ヒット";
	public const string META_COOLER = "メタルクウラ";
	public const string DABURA = "ダーブラ";
	public const string BOJACK = "ボージャック";
	public const string TORA = "トーマ";
	public const string FASHA = "セリパ";
	public const string KAKAROT = "カカロット";
	public const string SHUGESH = "パンブーキン";
	public const string TOTEPO = "トテッポ";
	public const string TOOLO = "トオロ";
	public const string KID_VEGETA = "ベジータ王子";
	public const string IPANA = "イパナ";
	public const string BERRY = "ベリー";
	public const string GRAND_SUPREME_KAI = "大界王神";
	/// <summary>
	/// Ends with the OLD_KAI text, so a suffix or substring test for OLD_KAI also matches this
	/// entry.
	/// </summary>
	public const string YOUNG_OLD_KAI = "若かりし老界王神";
	public const string WEST_SUPREME_KAI = "西の界王神";
	public const string SAOUTH_SUPREME_KAI = "南の界王神";
	public const string NORTH_SUPREME_KAI = "北の界王神";
	public const string JACO = "ジャコ";
	public const string PAN = "パン";
	public const string COOLER = "クウラ";
	public const string CAPTAIN_GINYU = "ギニュー";
	public const string ZARBON= "ザーボン";
	public const string TAGOMA = "タゴマ";
	public const string SORBET = "ソルベ";
	public const string SHISAMI = "シサミ";
	public const string KING_COLD = "コルド大王";
	public const string MECHA_FRIEZA = "メカフリーザ";
	public const string RECOOME = "リクーム";
	public const string BURTER = "バータ";
	public const string JEICE = "ジース";
	public const string GULDO = "グルド";
	public const string DODORIA = "ドドリア";
	public const string APPULE = "アプール";
	public const string SUI = "スーイ";
	public const string BANAN = "バナン";
	public const string CUI = "キュイ";
	public const string BLUEBERRY = "ブールベリ";
	public const string RASPBERRY = "ラーズベリ";
	public const string CHILLED = "チルド";
	public const string TOOBI = "トービ";
	public const string KYABIRA = "キャビラ";
	public const string MOGINA = "モギーナ星人";
	public const string MONACA = "モナカ";
	public const string BOTAMO = "ボタモ";
	public const string MAGETTA = "マゲッタ";
	/// <summary>
	/// Begins with the MOGINA text and adds a qualifier, so a prefix test for MOGINA matches both.
	/// </summary>
	public const string MOGINA_MINIONS = "モギーナ星人手下";
	public const string GREGORY = "グレゴリー";
	public const string PUAL = "プーアル";
	public const string CHI_CHI = "チチ";
	public const string OX_KING = "牛魔王";
	/// <summary>
	/// Begins with the META_COOLER text followed by a middle dot and qualifier, so prefix tests for
	/// META_COOLER also hit it.
	/// </summary>
	public const string META_COOLER_CORE = "メタルクウラ・コア";
	public const string SALZA = "サウザー";
	public const string AKA = "アカ";
	public const string BIG_GETE_STAR = "ビッグゲテスター";
	public const string DORE = "ドーレ";
	public const string NEIZ = "ネイズ";
	public const string ABO = "アボ";
	public const string KADO = "カド";
	public const string CYCLOPIAN_GUARD = "ロボット兵";
	public const string GUIDE_ROBO = "誘導ロボット";
	public const string ZANGYA = "ザンギャ";
	public const string KOGU = "ゴクア";
	public const string BIDO = "ビドー";
	public const string BUJIN = "ブージン";
	public const string X_S_CASH = "ギョーサン・マネー";
	public const string UDO = "ウドー";
	public const string DOSKOI = "ドスコイ";
	public const string SKY_DRAGON = "カンフーン";
	public const string ANDROID17 = "人造人間17号";
	public const string CELL_JR = "セルジュニア";
	public const string ANDROID19 = "人造人間19号";
	public const string ANDROID20 = "人造人間20号";
	public const string ANDROID16 = "人造人間16号";
	public const string PIKKON = "パイクーハン";
	public const string OLIBU = "オリブー";
	public const string CATERPY = "キャタピー";
	public const string TORBIE = "トルビー";
	public const string TAPKAR = "タピカー";
	public const string FROUG = "フーログ";
	public const string MARAIKOH = "マーライコー";
	public const string ARQUA = "アークア";
	public const string KING_YEMMA= "閻魔大王";
	public const string CABBA = "キャベ";
	public const string FROST = "フロスト";
	public const string INNOCENT_BOO = "魔人ブウ";
	/// <summary>
	/// Puts its qualifier inside full-width parentheses instead of the colon suffix used by other
	/// variant labels; the next label follows the same pattern.
	/// </summary>
	public const string SUPREME_KAI_UNIVERSE6 = "界王神（第6宇宙）";
	public const string KIBITO_UNIVERSE6 = "界王神付き人（第6宇宙）";
	public const string TIGHTS = "タイツ";
	public const string BABIDI = "魔導師バビディ";
	public const string SPOPOVICH = "スポポビッチ";
	public const string YAMU = "ヤムー";
	public const string MIGHTY_MASK = "マイティマスク";
	public const string WORLD_TOURNAMENT_ANNOUNCER = "審判";
	public const string GOGETA = "ゴジータ";
	public const string JANEMBA = "ジャネンバ";
	public const string VEKU = "ベクウ";
	public const string VEGITO = "ベジット";
	public const string BROLY = "ブロリー";
	public const string PARAGUS = "パラガス";
	public const string BIO_WARRIOR = "バイオ戦士";
	public const string GOKUBLACK = "ゴクウブラック";
	public const string ZAMASU = "ザマス";
	public const string GOWASU = "ゴワス";
	public const string DAISHINKAN  = "大神官";
	public const string OMNI_KING= "全王";
	/// <summary>
	/// The childhood, youth and future variants here use a full-width colon, as does BARDOCK_XENO.
	/// </summary>
	public const string GOHAN_YOUNENN = "孫悟飯：幼年期";
	public const string GOHAN_SEINENN = "孫悟飯：青年期";
	public const string TRUNKS_YOUNENN = "トランクス：幼年期";
	public const string TRUNKS_MIRAI = "トランクス：未来";
	/// <summary>
	/// Unlike the other ':Br' labels, this one separates the suffix with a full-width colon, so
	/// splitting on an ASCII colon leaves it whole.
	/// </summary>
	public const string BROLY_BR = "ブロリー：Br";
	public const string PARAGUS_BR = "パラガス:Br";
	public const string CHIRAI_BR = "チライ:Br";
	public const string LEMO_BR = "レモ:Br";
	public const string GOKU_BR = "孫悟空:Br";
	public const string VEGETA_BR = "ベジータ:Br";
	public const string WHIS_BR = "ウィス:Br";
	public const string BEERUS_BR = "ビルス:Br";
	/// <summary>
	/// Despite the _BR name, this label has no ':Br' suffix; LEGIKU_BR is the same.
	/// </summary>
	public const string KUMA_BR = "新作映画の生物（クマ）";
	/// <summary>
	/// Equals GOKU_BR and VEGETA_BR joined by a slash, yet compares equal to neither of them alone.
	/// </summary>
	public const string GOKU_VEGETA_BR = "孫悟空:Br/ベジータ:Br";
	public const string GOGETA_BR = "ゴジータ:Br";
	public const string VEKU_BR = "ベクウ:Br";
	public const string LEGIKU_BR = "レジック";
}
