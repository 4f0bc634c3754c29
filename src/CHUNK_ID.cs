/// <summary>
/// Each prefix group (IDN, IDE, IDP, IDF) numbers its chunks on its own, so values repeat across
/// groups. For example, 0x301 is IDE_CIRCLE_DIRECTION, IDP_TEXTURE_NAME and IDF_RADIAL_POSITION.
/// The group has to come from context. A switch cannot list two members with the same value, and
/// ToString on a shared value may return any of its names. Every value is set explicitly, so
/// reordering members changes nothing, but editing a value does.
/// </summary>
public enum CHUNK_ID
{
	/// <summary>
	/// IDN ids 1 to 3 share their values with the first IDE, IDP and IDF ids.
	/// </summary>
	IDN_COLOR						= 0x00000001,			// エミッター用 カラーチャンク
	IDN_HIDE						= 0x00000002,			// 全ノード用にも使用する 非表示フラグ
	IDN_IGNORE						= 0x00000003,			// 全ノード用にも使用する 共通親情報を無視するフラグ
	/// <summary>
	/// Common emitter ids run contiguously from 0x01 to 0x0d. Emitter-shape ids use the second byte
	/// as the shape: 0x1xx directional, 0x2xx surface, 0x3xx circle.
	/// </summary>
	IDE_TRANSLATE					= 0x00000001,			// エミッター用 位置チャンク
	IDE_ROTATE						= 0x00000002,			// エミッター用 回転チャンク
	IDE_LIFE						= 0x00000003,			// エミッター用 パーティクル寿命チャンク
	IDE_START_TIME					= 0x00000004,			// エミッター用 パーティクル発生開始チャンク
	IDE_INHERITANCE_RATE			= 0x00000005,			// エミッター用 パーティクル親継承率データチャンク
	IDE_SPEED						= 0x00000006,			// エミッター用 パーティクル速度データチャンク
	IDE_SPEED_CHAOS					= 0x00000007,			// エミッター用 パーティクル速度ランダムチャンク
	IDE_SPEED_CHAOS_MODE			= 0x00000008,			// エミッター用 パーティクル速度ランダム方法チャンク
	IDE_MAX_COUNT					= 0x00000009,			// エミッター用 最大同時発生数チャンク
	IDE_FREQUENCY					= 0x0000000a,			// エミッター用 発生頻度データチャンク
	IDE_OFFSET						= 0x0000000b,			// エミッター用 発生位置オフセットチャンク
	IDE_OFFSET_CHAOS				= 0x0000000c,			// エミッター用 発生位置オフセットランダムチャンク
	IDE_OFFSET_CHAOS_MODE			= 0x0000000d,			// エミッター用 発生位置オフセットランダム方法チャンク
	IDE_DIRECTIONAL_DIRECTION		= 0x00000101,	// エミッター用 ディレクショナル発生データ方向
	IDE_DIRECTIONAL_SPREAD			= 0x00000102,	// エミッター用 ディレクショナル発生広がり幅データ
	IDE_DIRECTIONAL_SPREAD_VARIATION = 0x00000103,	// エミッター用 ディレクショナル発生広がり幅バリエーションデータ
	IDE_SURFACE_DIRECTION			= 0x00000201,	// エミッター用 サーフェイス発生データ方向
	IDE_SURFACE_WIDTH				= 0x00000202,	// エミッター用 サーフェイス発生データ横
	IDE_SURFACE_HEIGHT				= 0x00000203,	// エミッター用 サーフェイス発生データ縦
	IDE_SURFACE_CREATE_EDGE_ONLY	= 0x00000204,	// エミッター用 サーフェイス発生データフラチチェック
	IDE_SURFACE_WIDTH_VARIATION		= 0x00000205,	// エミッター用 サーフェイス発生バリエーション横
	IDE_SURFACE_HEIGHT_VARIATION		= 0x00000206,	// エミッター用 サーフェイス発生バリエーション縦
	/// <summary>
	/// Circle ids are declared out of numeric order. The values run 0x301 to 0x307 with none
	/// skipped.
	/// </summary>
	IDE_CIRCLE_DIRECTION			= 0x00000301,	// エミッター用 サークル発生データ方向
	IDE_CIRCLE_RADIUS				= 0x00000302,	// エミッター用 サークル発生データ半径
	IDE_CIRCLE_SPREAD				= 0x00000303,	// エミッター用 サークル発生データ広がり幅
	IDE_CIRCLE_SPREAD_VARIATION		= 0x00000307,	// エミッター用 サークル発生バリエーション広がり幅
	IDE_CIRCLE_RADIUS_VARIATION		= 0x00000306,	// エミッター用 サークル発生データ半径
	IDE_CIRCLE_CREATE_EDGE_ONLY		= 0x00000304,	// エミッター用 サークル発生データフラチ
	IDE_CIRCLE_CREATE_EQUALLY		= 0x00000305,	// エミッター用 サークル発生平等チェック
	/// <summary>
	/// Common particle ids are 0x01 to 0x06. The second byte picks the particle kind: 0x1xx sprite,
	/// 0x2xx line, 0x3xx texture, 0x4xx plane, 0x5xx model.
	/// </summary>
	IDP_TRANSLATE					= 0x00000001,			// パーティクル用 位置データチャンク
	IDP_ROTATE						= 0x00000002,			// パーティクル用 回転データチャンク
	IDP_LIFE						= 0x00000003,			// パーティクル用 寿命データチャンク
	IDP_START_TIME					= 0x00000004,			// パーティクル用 発生時時間データチャンク
	IDP_INHERITANCE_RATE			= 0x00000005,			// パーティクル用 情報継承比率データチャンク
	IDP_Z_BIAS						= 0x00000006,			// パーティクル用 Zバイアス指定チャンク
	IDP_SPRITE_SIZE					= 0x00000101,			// パーティクル用 スプライトパーティクル用 表示サイズ
	IDP_SPRITE_SIZE_CHAOS			= 0x00000102,			// パーティクル用 スプライトパーティクル用 表示サイズ変動値
	IDP_SPRITE_SIZE_CHAOS_MODE		= 0x00000103,			// パーティクル用 スプライトパーティクル用 表示サイズランダム方法
	IDP_SPRITE_ENABLE_SCALE			= 0x00000104,			// パーティクル用 スプライトパーティクル用 スケール有効フラグ
	IDP_SPRITE_SCALE_START			= 0x00000105,			// パーティクル用 スプライトパーティクル用 スケール開始値
	IDP_SPRITE_SCALE_END			= 0x00000106,			// パーティクル用 スプライトパーティクル用 スケール終了値
	IDP_SPRITE_SIZE_ASPECT			= 0x00000107,			// パーティクル用 スプライトパーティクル用 表示サイズにアスペクトを掛け合わせる
	IDP_SPRITE_ENABLE_TWIST			= 0x00000108,			// パーティクル用 スプライトパーティクル用 ひねりの有効フラグ
	IDP_SPRITE_TWIST_ANGLE			= 0x00000109,			// パーティクル用 スプライトパーティクル用 ひねりの角度
	IDP_SPRITE_TWIST_ANGLE_CHAOS	= 0x0000010a,			// パーティクル用 スプライトパーティクル用 ひねりの角度の変動値
	IDP_SPRITE_TWIST_ANGLE_CHAOS_MODE = 0x0000010b,			// パーティクル用 スプライトパーティクル用 ひねりの角度のランダム方法
	IDP_SPRITE_TWIST_ANGLE_SPEED	= 0x0000010c,			// パーティクル用 スプライトパーティクル用 ひねりの角度の変動速度
	IDP_SPRITE_TWIST_RANDOM_REVERSE	= 0x0000010d,			// パーティクル用 スプライトパーティクル用 ひねりの角度の回転が時計回り、反時計回りの逆数ランダムのオンオフ
	IDP_SPRITE_ENABLE_COLOR			= 0x0000010e,			// パーティクル用 スプライトパーティクル用 セル有効フラグ
	IDP_SPRITE_COLOR_START			= 0x0000010f,			// パーティクル用 スプライトパーティクル用 セル開始データ
	IDP_SPRITE_COLOR_END			= 0x00000110,			// パーティクル用 スプライトパーティクル用 セル終了データ
	IDP_SPRITE_ENABLE_ALPHA_BLEND	= 0x00000111,			// パーティクル用 スプライトパーティクル用 アルファブレンド有効フラグ
	IDP_SPRITE_ALPHA_BLEND			= 0x00000112,			// パーティクル用 スプライトパーティクル用 アルファブレンド
	IDP_SPRITE_ENABLE_ALPHA_TEST	= 0x00000113,			// パーティクル用 スプライトパーティクル用 アルファテスト有効フラグ
	IDP_SPRITE_ENABLE_Z_TEST		= 0x00000114,			// パーティクル用 スプライトパーティクル用 Zテスト有効フラグ
	IDP_SPRITE_ENABLE_Z_WRITE		= 0x00000115,			// パーティクル用 スプライトパーティクル用 Zライト有効フラグ
	IDP_SPRITE_ENABLE_ASPECT		= 0x00000116,			// パーティクル用 スプライトパーティクル用 アスペクト有効フラグ
	IDP_SPRITE_ASPECT_START			= 0x00000117,			// パーティクル用 スプライトパーティクル用 アスペクト開始値
	IDP_SPRITE_ASPECT_END			= 0x00000118,			// パーティクル用 スプライトパーティクル用 アスペクト終了値
	IDP_LINE_LENGTH_START			= 0x00000201,			// パーティクル用 ライトパーティクル用 長さ開始チャンク
	IDP_LINE_LENGTH_END				= 0x00000202,			// パーティクル用 ライトパーティクル用 長さ終了チャンク
	IDP_LINE_ENABLE_LENGTH			= 0x00000203,			// パーティクル用 ライトパーティクル用 長さ有効フラグチャンク
	IDP_LINE_ENABLE_WIDTH			= 0x00000204,			// パーティクル用 ライトパーティクル用 幅有効フラグチャンク
	IDP_LINE_INSIDE_WIDTH_START		= 0x00000205,			// パーティクル用 ライトパーティクル用 内側の幅開始値チャンク
	IDP_LINE_INSIDE_WIDTH_END		= 0x00000206,			// パーティクル用 ライトパーティクル用 内側の幅終了値チャンク
	IDP_LINE_OUTSIDE_WIDTH_START	= 0x00000207,			// パーティクル用 ライトパーティクル用 外側の幅開始値チャンク
	IDP_LINE_OUTSIDE_WIDTH_END		= 0x00000208,			// パーティクル用 ライトパーティクル用 外側の幅終了値チャンク
	IDP_LINE_ENABLE_COLOR			= 0x00000209,			// パーティクル用 ライトパーティクル用 カラー有効フラグチャンク
	IDP_LINE_COLOR_INSIDE_START		= 0x0000020a,			// パーティクル用 ライトパーティクル用 内側の開始カラーチャンク
	IDP_LINE_COLOR_INSIDE_END		= 0x0000020b,			// パーティクル用 ライトパーティクル用 内側の終了カラーチャンク
	IDP_LINE_COLOR_OUTSIDE_START	= 0x0000020c,			// パーティクル用 ライトパーティクル用 外側の開始カラーチャンク
	IDP_LINE_COLOR_OUTSIDE_END		= 0x0000020d,			// パーティクル用 ライトパーティクル用 外側の終了カラーチャンク
	IDP_LINE_ENABLE_ALPHA_BLEND		= 0x0000020e,			// パーティクル用 ライトパーティクル用 アルファブレンド有効フラグチャンク
	IDP_LINE_ALPHA_BLEND			= 0x0000020f,			// パーティクル用 ライトパーティクル用 アルファブレンドチャンク
	IDP_LINE_ENABLE_ALPHA_TEST		= 0x00000210,			// パーティクル用 ライトパーティクル用 アルファテスト有効フラグチャンク
	IDP_LINE_ENABLE_Z_TEST			= 0x00000211,			// パーティクル用 ライトパーティクル用 Zテスト有効フラグチャンク
	IDP_LINE_ENABLE_Z_WRITE			= 0x00000212,			// パーティクル用 ライトパーティクル用 Zライト有効フラグチャンク
	/// <summary>
	/// Plane ids skip 0x404 and 0x405.
	/// </summary>
	IDP_PLANE_ENABLE_ROTATE			= 0x00000401,			// パーティクル用 プレーンパーティクル用 回転付フラグ
	IDP_PLANE_ROTATE_AXIS			= 0x00000402,			// パーティクル用 プレーンパーティクル用 回転軸の情報テーブル
	IDP_PLANE_ROTATE_ANGLE_SPEED	= 0x00000403,			// パーティクル用 プレーンパーティクル用 回転速度テーブル
	IDP_PLANE_RANDOM_ROTATE			= 0x00000406,			// パーティクル用 プレーンパーティクル用 ランダム回転付フラグ
	IDP_PLANE_RANDOM_AXIS			= 0x00000407,			// パーティクル用 プレーンパーティクル用 ランダム回転軸
	IDP_PLANE_SIZE					= 0x00000408,			// パーティクル用 プレーンパーティクル用 プレーンのサイズ
	IDP_PLANE_SIZE_CHAOS			= 0x00000409,			// パーティクル用 プレーンパーティクル用 プレーンのサイズ乱れ値
	IDP_PLANE_SIZE_CHAOS_MODE		= 0x0000040a,			// パーティクル用 プレーンパーティクル用 プレーンのサイズ乱れ方法
	IDP_PLANE_ENABLE_SCALE			= 0x0000040b,			// パーティクル用 プレーンパーティクル用 スケールチャンクのオンオフ
	IDP_PLANE_SCALE_START			= 0x0000040c,			// パーティクル用 プレーンパーティクル用 スケールの開始値チャンク
	IDP_PLANE_SCALE_END				= 0x0000040d,			// パーティクル用 プレーンパーティクル用 スケールの終了値チャンク
	IDP_PLANE_ENABLE_COLOR			= 0x0000040e,			// パーティクル用 プレーンパーティクル用 カラー有効フラグチャンク
	IDP_PLANE_COLOR_START			= 0x0000040f,			// パーティクル用 プレーンパーティクル用 カラー開始チャンク
	IDP_PLANE_COLOR_END				= 0x00000410,			// パーティクル用 プレーンパーティクル用 カラー終了チャンク
	IDP_PLANE_ENABLE_ALPHA_BLEND	= 0x00000411,			// パーティクル用 プレーンパーティクル用 アルファブレンド有効フラグチャンク
	IDP_PLANE_ALPHA_BLEND			= 0x00000412,			// パーティクル用 プレーンパーティクル用 アルファブレンドチャンク
	IDP_PLANE_ENABLE_ALPHA_TEST		= 0x00000413,			// パーティクル用 プレーンパーティクル用 アルファテスト有効フラグチャンク
	IDP_PLANE_ENABLE_Z_TEST			= 0x00000414,			// パーティクル用 プレーンパーティクル用 Zテスト有効フラグチャンク
	IDP_PLANE_ENABLE_Z_WRITE		= 0x00000415,			// パーティクル用 プレーンパーティクル用 Zライト有効フラグチャンク
	IDP_PLANE_ENABLE_ASPECT			= 0x00000416,			// パーティクル用 プレーンパーティクル用 アスペクト有効フラグチャンク
	IDP_PLANE_ASPECT_START			= 0x00000417,			// パーティクル用 プレーンパーティクル用 アスペクト開始値チャンク
	IDP_PLANE_ASPECT_END			= 0x00000418,			// パーティクル用 プレーンパーティクル用 アスペクト終了値チャンク
	IDP_MODEL_NAME					= 0x00000501,			// パーティクル用 モデルパーティクル用 モデル名
	IDP_MODEL_ENABLE_TEXTURE		= 0x00000502,			// パーティクル用 モデルパーティクル用 テクスチャ有効フラグ
	IDP_MODEL_ENABLE_LIGHTING		= 0x00000503,			// パーティクル用 モデルパーティクル用 ライティング有効フラグ
	IDP_MODEL_ENABLE_ROTATE			= 0x00000504,			// パーティクル用 モデルパーティクル用 回転付フラグ
	IDP_MODEL_ROTATE_AXIS			= 0x00000505,			// パーティクル用 モデルパーティクル用 回転軸の情報テーブル
	IDP_MODEL_ROTATE_ANGLE_AXIS		= 0x00000506,			// パーティクル用 モデルパーティクル用 回転軸の角度テーブル
	IDP_MODEL_RANDOM_ROTATE			= 0x00000507,			// パーティクル用 モデルパーティクル用 ランダム回転付フラグ
	IDP_MODEL_RANDOM_AXIS			= 0x00000508,			// パーティクル用 モデルパーティクル用 ランダム回転軸
	IDP_MODEL_ENABLE_SCALE			= 0x00000509,			// パーティクル用 モデルパーティクル用 スケールの有効無効
	IDP_MODEL_SCALE_START			= 0x0000050a,			// パーティクル用 モデルパーティクル用 スケール開始値
	IDP_MODEL_SCALE_END				= 0x0000050b,			// パーティクル用 モデルパーティクル用 スケール終了値
	IDP_MODEL_ENABLE_COLOR			= 0x0000050c,			// パーティクル用 モデルパーティクル用 カラー有効フラグ
	IDP_MODEL_COLOR_START			= 0x0000050d,			// パーティクル用 モデルパーティクル用 カラー開始
	IDP_MODEL_COLOR_END				= 0x0000050e,			// パーティクル用 モデルパーティクル用 カラー終了
	IDP_MODEL_ENABLE_UV_SCROLL		= 0x0000050f,			// パーティクル用 モデルパーティクル用 UVスクロール有効フラグ
	IDP_MODEL_SCROLL_U				= 0x00000510,			// パーティクル用 モデルパーティクル用 スクロール値U
	IDP_MODEL_SCROLL_V				= 0x00000511,			// パーティクル用 モデルパーティクル用 スクロール値V
	IDP_MODEL_ENABLE_ALPHA_BLEND	= 0x00000512,			// パーティクル用 モデルパーティクル用 アルファブレンド有効フラグ
	IDP_MODEL_ALPHA_BLEND			= 0x00000513,			// パーティクル用 モデルパーティクル用 アルファブレンド
	IDP_MODEL_ENABLE_ALPHA_TEST		= 0x00000514,			// パーティクル用 モデルパーティクル用 アルファテスト有効フラグ
	IDP_MODEL_ENABLE_Z_TEST			= 0x00000515,			// パーティクル用 モデルパーティクル用 Zテスト有効フラグ
	IDP_MODEL_ENABLE_Z_WRITE		= 0x00000516,			// パーティクル用 モデルパーティクル用 Zライト有効フラグ
	IDP_MODEL_LOD					= 0x00000517,			// パーティクル用 モデルパーティクル用 LOD
	IDP_MODEL_SYMBOL				= 0x00000518,			// パーティクル用 モデルパーティクル用 シンボル
	/// <summary>
	/// Texture ids are declared after the model ids but sit numerically below them, in the 0x3xx
	/// range.
	/// </summary>
	IDP_TEXTURE_NAME				= 0x00000301,			// パーティクル用 テクスチャ用 テクスチャ名
	IDP_TEXTURE_ID					= 0x00000302,			// パーティクル用 テクスチャ用 テクスチャID
	IDP_TEXTURE_ENABLE_TEXTURE		= 0x00000303,			// パーティクル用 テクスチャ用 テクスチャ有効フラグ
	IDP_TEXTURE_MIN_FILTER			= 0x00000304,			// パーティクル用 テクスチャ用 縮小フィルター種別
	IDP_TEXTURE_MAG_FILTER			= 0x00000305,			// パーティクル用 テクスチャ用 拡大フィルター種別
	IDP_TEXTURE_RANDOM_FLIP_U		= 0x00000306,			// パーティクル用 テクスチャ用 UのランダムフリップＯＮ／ＯＦＦ
	IDP_TEXTURE_RANDOM_FLIP_V		= 0x00000307,			// パーティクル用 テクスチャ用 VのランダムフリップＯＮ／ＯＦＦ
	IDP_TEXTURE_ENABLE_CROPPING		= 0x00000308,			// パーティクル用 テクスチャ用 切り出し有効フラグ
	IDP_TEXTURE_CROPPING_U			= 0x00000309,			// パーティクル用 テクスチャ用 切り出しU
	IDP_TEXTURE_CROPPING_V			= 0x0000030a,			// パーティクル用 テクスチャ用 切り出しV
	IDP_TEXTURE_CROPPING_W			= 0x0000030b,			// パーティクル用 テクスチャ用 切り出しW
	IDP_TEXTURE_CROPPING_H			= 0x0000030c,			// パーティクル用 テクスチャ用 切り出しH
	IDP_TEXTURE_ENABLE_UV_SCROLL	= 0x0000030d,			// パーティクル用 テクスチャ用 UVスクロールオンオフ
	IDP_TEXTURE_SCROLL_U			= 0x0000030e,			// パーティクル用 テクスチャ用 UVスクロールのU方向スクロール値
	IDP_TEXTURE_SCROLL_V			= 0x0000030f,			// パーティクル用 テクスチャ用 UVスクロールのV方向スクロール値
	IDP_TEXTURE_ENABLE_ANIMATION		= 0x00000310,			// パーティクル用 テクスチャ用 コマアニメ有効フラグ
	IDP_TEXTURE_ANIMATION_LOOP		= 0x00000311,			// パーティクル用 テクスチャ用 コマアニメループフラグ
	IDP_TEXTURE_ANIMATION_TIME		= 0x00000312,			// パーティクル用 テクスチャ用 アニメフレーム時間
	IDP_TEXTURE_ANIMATION_KEY_NUM	= 0x00000313,			// パーティクル用 テクスチャ用 コマアニメ分割数
	IDP_TEXTURE_ANIMATION_KEY		= 0x00000314,			// パーティクル用 テクスチャ用 コマアニメキー
	IDP_TEXTURE_ANIMATION_RANDOM_KEY	= 0x00000315,		// パーティクル用 テクスチャ用 コマアニメキーランダム有効フラグ
	IDP_TEXTURE_WRAP_MODE_S		= 0x00000316,			// パーティクル用 テクスチャ用 Sラップモード
	IDP_TEXTURE_WRAP_MODE_T		= 0x00000317,			// パーティクル用 テクスチャ用 Tラップモード
	/// <summary>
	/// The texture range jumps from 0x317 to 0x320, leaving 0x318 to 0x31f unassigned.
	/// </summary>
	IDP_TEXTURE_FORMAT				= 0x00000320,			// パーティクル用 テクスチャ用 フォーマット（エンジン側で処理）
	IDP_TEXTURE_DSIABLE_MIPMAP		= 0x00000321,			// パーティクル用 テクスチャ用 ミップマップ無効（エンジン側で処理）
	/// <summary>
	/// Field ids 0x01 and 0x02 apply to every field type. The second byte then picks the field: 1
	/// gravity, 2 uniform, 3 radial, 4 vortex, 5 drag, 6 noise.
	/// </summary>
	IDF_ATTACH_ROOT_TRANSLATE		= 0x00000001,			// フィールド用（全フィールド共通）Root（親）座標
	IDF_ATTACH_ROOT_ROTATE			= 0x00000002,			// フィールド用（全フィールド共通）Root（親）回転
	IDF_GRAVITY_MAGNITUDE			= 0x00000101,			// フィールド用（重力フィールド）マグニチュード
	IDF_GRAVITY_DIRECTION			= 0x00000102,			// フィールド用（重力フィールド）方向
	IDF_UNIFORM_MAGNITUDE			= 0x00000201,			// フィールド用（スパイラルフィールド）マグニチュード
	IDF_UNIFORM_DIRECTION			= 0x00000202,			// フィールド用（スパイラルフィールド）方向
	IDF_RADIAL_POSITION				= 0x00000301,			// フィールド用（レディアルフィールド）位置
	IDF_RADIAL_MAGNITUDE			= 0x00000302,			// フィールド用（レディアルフィールド）マグニチュード
	IDF_RADIAL_ATTENUATION			= 0x00000303,			// フィールド用（レディアルフィールド）減衰力
	IDF_VORTEX_POSITION				= 0x00000401,			// フィールド用（ボルテックスフィールド）位置
	IDF_VORTEX_AXIS					= 0x00000402,			// フィールド用（ボルテックスフィールド）軸
	IDF_DRAG_POSITION				= 0x00000501,			// フィールド用（ドラッグフィールド）位置
	IDF_DRAG_MAGNITUDE				= 0x00000502,			// フィールド用（ドラッグフィールド）マグニチュード
	IDF_NOISE_MAGNITUDE				= 0x00000601,
	IDF_NOISE_AXIS_X				= 0x00000602,
	IDF_NOISE_AXIS_Y				= 0x00000603,
	IDF_NOISE_AXIS_Z				= 0x00000604,
}
