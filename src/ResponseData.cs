/*
 * Wraps one server response, which is either a text body or a downloaded asset bundle; the text
 * body may be encrypted and usually holds a JSON envelope. The string constructor first tries to
 * decrypt a body that contains no "{" when session keys exist. It then either parses the envelope
 * through Parse or keeps the raw text. Parse fills result, the error code and its display text,
 * the session values and the data payload. The static helpers map error codes to display text and
 * classify them, for callers deciding how to react to a failed result.
 */
using LitJson;
using UnityEngine;

public class ResponseData
{
    public bool result;
    public string error;
    public string error_code;
    public string data;
    public long server_time;
    public string request_id;
    public string iv;
    public string key;
    public bool jump_to_title;
    public string jump_to_url;
    public string button_msg;

    /// <summary>
    /// Holds the payload under "data"; the data field holds the same payload re-serialised as a
    /// JSON string.
    /// </summary>
    public JsonData dataJson;
    public AssetBundle assetBundle;
    public byte[] bytes;
    public int bytesDownloaded;

    /// <summary>
    /// Set only by the non-JSON constructor path; Parse leaves it untouched.
    /// </summary>
    public string response;

    public ResponseData(string response, bool is_json = true)
    {
        // textがJSONでなければ、キーがあれば復号化することを試みます
        if (!string.IsNullOrEmpty(response)
            && (!response.Contains("{")
        ))
        {
            string key;
            string iv;
            if (SessionDataManager.GetEncryptionKey(out key, out iv))
            {
                // If decryption gives null or an empty string, the original body is kept and later
                // handled as-is.
                string decrypted = StringEncrypter.DecryptString(response, key, iv, true);

                if (!string.IsNullOrEmpty(decrypted))
                {
                    response = decrypted;
                }
            }
        }

        if (is_json)
        {
            Parse(response);

            Debug.Log("<color=\"cyan\">->" + (response ?? "Null") + "</color>");
        }
        else
        {
            // A non-JSON body counts as success whenever text arrived, even an empty string; only
            // null gives result false.
            if (response != null)
            {
                this.response = response;
                this.result = true;
                this.error = string.Empty;
            }
            else
            {
                this.result = false;
                this.error = string.Empty;
            }
            Debug.Log("<color=\"cyan\">->{\"result\":" + result + ",\"error\":\"" + error + "\"}</color>");
        }
    }

    public ResponseData(AssetBundle assetBundle, byte[] bytes, int bytesDownloaded)
    {
        // アセットバンドルをダウンロードできなかった場合はresult=falseで返す
        if (bytesDownloaded != 0)
        {
            this.result = true;
            this.error = string.Empty;
            this.assetBundle = assetBundle;
            this.bytes = bytes;
            this.bytesDownloaded = bytesDownloaded;
        }
        else
        {
            // ダウンロードできてない場合はこのまま
            this.result = false;
        }
        // Logged in both outcomes. A failed download logs 0 bytes and leaves error null, unlike
        // the non-JSON string path, which sets it to an empty string.
        Debug.Log("<color=\"cyan\">->" + bytesDownloaded + " bytes downloaded.</color>");
    }

    // サーバーから受け取ったStringからパースを行う
    public void Parse(string response)
    {
        JsonData resultJson = response.ToObject();
        // If the text doesn't parse to JSON, every field keeps its default, so result stays false.
        if (resultJson != null)
        {
            result = resultJson.GetStringBool("result");
            error_code = resultJson.GetString("error");
            key = resultJson.GetString("key");
            iv = resultJson.GetString("iv");
            request_id = resultJson.GetString("request_id");
            jump_to_title = resultJson.GetStringBool("jump_to_title");
            jump_to_url = resultJson.GetString("jump_to_url");
            button_msg = resultJson.GetString("button_msg");
            string overwriteMsg = resultJson.GetString("overwrite_msg");

            dataJson = resultJson.GetField("data");
            var serverTime = resultJson.GetField("server_time");
            if (serverTime != null)
            {
                // LitJson stores a number as int or long depending on its size, so both are
                // accepted; a value of any other type leaves server_time at 0.
                if (serverTime.IsLong)
                {
                    server_time = (long)serverTime;
                }
                if (serverTime.IsInt)
                {
                    server_time = (int)serverTime;
                }
            }
            if (dataJson != null)
            {
                data = dataJson.ToJson();
            }

            // Computed from the raw code before overwrite_msg is applied, so a non-empty server
            // message always replaces the string-table text.
            error = GetErrorText(error_code);

            // サーバー側のメッセージを上書き
            if (!string.IsNullOrEmpty(overwriteMsg))
            {
                error = overwriteMsg;
            }
        }
    }

    private enum ERROR_CODE
    {
        ERR_SERVER,                        // サーバーエラー        
        APP_REVISION_ERROR,                // アプリケーションのリビジョンが不適切
        DUPLICATE_PRIVATE_USER_ID,         // 登録情報重複
        PRIVATE_USER_ID_CONTAINS_NG_WORD,  // ログインID：NGワード
        PRIVATE_USER_ID_CONTAINS_INVALID_CHAR,  // ログインID：使用不可文字
        PRIVATE_ID_IS_TOO_SHORT,           // ログインID：文字数が短い
        PRIVATE_ID_IS_TOO_LONG,            // ログインID：文字数が長い
        LOGIN_DATA_IS_INVALID,             // 認証情報が不適切
        PASSWORD_CONTAINS_INVALID_CHAR,    // パスワード：使用不可文字
        PASSWORD_IS_TOO_SHORT,             // パスワード：文字数が短い
        PASSWORD_IS_TOO_LONG,              // パスワード：文字数が長い
        PASSWORD_OLD_IS_INVALID,           // 古いパスワードが適切でない
        USER_NAME_CONTAINS_NG_WORD,        // ユーザ名：NGワード
        USER_NAME_CONTAINS_INVALID_CHAR,   // ユーザ名：使用不可文字
        USER_NAME_IS_TOO_SHORT,            // ユーザ名：文字数が短い
        USER_NAME_IS_TOO_LONG,             // ユーザ名：文字数が長い
        ALREADY_FRIEND_REQUEST,            // フレンド申請済み
        SERIAL_CODE_INVALID,               // シリアルコード：不正なシリアルコード
        SERIAL_CODE_ALREADY_USED,          // シリアルコード：使用済みのシリアルコード
        ERROR_CODE_NUM,
    }

    /// <summary>
    /// Maps a code to localized text. For example, "SERIAL_CODE_INVALID" looks up
    /// "ERRSTR_SERIAL_CODE_INVALID"; an unknown code falls back to "ERRSTR_ERR_SERVER", and null
    /// gives the connection-error text.
    /// </summary>
    public static string GetErrorText(string str_error_code)
    {
        // 失敗時の表示文字列の取得
        if (str_error_code != null)
        {
            // 失敗時に理由がサーバーから返ってきた場合

            var strKey = "ERRSTR_" + str_error_code;
            string strText = null;

            // ERRSTR〜を検索
            if (StringTable.Instance.GetText(strKey, ref strText))
            {
                return strText;
            }
            else
            {
                // ERRSTR〜が見つからなかった場合、ERR_SERVERを返す
                return StringTable.Instance.GetText("ERRSTR_ERR_SERVER");
            }
        }
        else
        {
            // サーバーに接続できなかった場合
            return StringTable.Instance.GetText("ERRSTR_ERR_CONNECTION");
        }
    }

    // ステータスコードがResponseData.IsFatalErrorかどうか
    public static bool IsFatalError(string error_code)
    {
        // Only these two exact codes count as fatal; null or any other code returns false.
        if (error_code == "ERR_SERVER"
            || error_code == "LOG_ERROR")
        {
            return true;
        }

        return false;
    }

    // メンテナンスエラーコードかどうか
    public static bool IsMaintenanceError(string error_code)
    {
        // Requires an exact, case-sensitive match on one of the three maintenance codes; anything
        // else, including null, is not maintenance.
        if (error_code == "MAINTENANCE_PERIODIC"         // 定期メンテナンス
              || error_code == "MAINTENANCE_EMERGENCY"    // 緊急メンテナンス
              || error_code == "MAINTENANCE_SPECIAL")      // スペシャルメンテナンス
        {
            return true;
        }
        return false;
    }

    // NG_WORDErrorがあるかどうか
    public static bool IsNGWordError(string error_code)
    {
        // Only the login-ID NG-word code matches; the user-name NG-word code returns false here.
        if (error_code == "PRIVATE_USER_ID_CONTAINS_NG_WORD")
        {
            return true;
        }
        return false;
    }
}
