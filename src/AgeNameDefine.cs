/// <summary>
/// Japanese story-arc labels kept as compile-time string constants, so each use site gets the
/// literal inlined and any matching must use the exact constant text.
/// </summary>
internal static class AgeNameDefine
{
   public const string KAMI_TO_KAMI = "神と神編";
   public const string SAIYAJIN = "サイヤ人編";
   public const string TATTA_HITORINO = "たったひとりの最終決戦編";
   public const string BABIDHI = "魔導師バビディ編";
   public const string BUU = "魔人ブウ編";
   public const string ANOYO_ITI_BUDOUKAI = "あの世一武道会編";
   public const string JINZOUNINGEN_CELL = "人造人間・セル編";
   public const string ABO_KADO = "アボ・カド編";
   public const string FURIZA = "フリーザ編";
   public const string HUKKATU_NO_F = "復活のF編";
   public const string CHAMPA = "シャンパ編";
   /// <summary>
   /// The only value here without the trailing 編 that every other label ends with.
   /// </summary>
   public const string SPECIAL = "スペシャル";
   public const string META_COOLER = "メタルクウラ編";
   public const string BOJACK = "ボージャック編";
   public const string TIRUDO = "チルド編";
   public const string KUURA = "クウラ編";
   public const string JANEMBA = "ジャネンバ編";
	public const string BROLY = "ブロリー編";
	public const string GOKU_BLACK = "ゴクウブラック編";
}
