using UnityEngine;

/// <summary>
/// GUI調整クラス
/// ほぼデバッグ用
/// </summary>
class CustomGUI
{
    /// <summary>
    /// リピート処理のカウンタ
    /// </summary>
    public static int repeat_cnt = 0;
    /// <summary>
    /// リピート処理の間隔
    /// </summary>
    public static int REPEAT_BETWEEN = 5;
    /// <summary>
    /// フォントのサイズ
    /// </summary>
    public static int font_size = 0;
    /// <summary>
    /// 使う・使わないの切り替え
    /// </summary>
    public static bool enable = false;
    /// <summary>
    /// 標準のサイズ
    /// </summary>
    public static int DEFAULT_WIDTH = 220;
    /// <summary>
    /// 220x42 is a size in the 1136x639 virtual screen; ConvertWidth and ConvertHeight scale it to
    /// the real screen.
    /// </summary>
    public static int DEFAULT_HEIGHT = 42;

    /// <summary>
    /// テキストを表示．ボタンは押せない
    /// </summary>
    /// <param name="text"></param>
    /// <param name="pos_y"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public static void Label(string text, ref int pos_y, int width = 100, int height = 30)
    {
        GUI.Label(new Rect(0, pos_y, width, height), text);
        // Moving pos_y down by the height lets callers stack controls by passing the same variable
        // in again.
        pos_y += height;
    }
    
    /// <summary>
    /// テキストを表示．ボタンは押せない
    /// </summary>
    /// <param name="text"></param>
    /// <param name="pos_y"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public static void Label(string text, int pos_y = 0, int width = 100, int height = 30)
    {
        // This overload takes pos_y by value, so the caller's position does not move.
        Label(text, ref pos_y, width, height);
    }

    /// <summary>
    /// テキストを表示．ボタンは押せない．色が変えられる
    /// </summary>
    /// <param name="position"></param>
    /// <param name="text"></param>
    /// <param name="color"></param>
    public static void LabelColor(Rect position, string text, Color color)
    {
        // Copying the skin style keeps the shared label style's colour unchanged.
        GUIStyle style = new GUIStyle(GUI.skin.label);
        style.normal.textColor = color;
        GUI.Label(position, text, style);
    }

    /// <summary>
    /// テキストを表示．ボタンは押せない．色が変えられる
    /// </summary>
    /// <param name="text"></param>
    /// <param name="color"></param>
    /// <param name="pos_y"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public static void LabelColor(string text, Color color, int pos_y, int width = 100, int height = 30)
    {
        LabelColor(text, color, ref pos_y, width, height);
    }

    /// <summary>
    /// テキストを表示．ボタンは押せない．色が変えられる
    /// </summary>
    /// <param name="text"></param>
    /// <param name="color"></param>
    /// <param name="pos_y"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public static void LabelColor(string text, Color color, ref int pos_y, int width = 100, int height = 30)
    {
        LabelColor(new Rect(0, pos_y, width, height), text, color);
        pos_y += height;
    }

    /// <summary>
    /// GUIボタンの簡易版
    /// サイズ未指定時は標準のサイズが適応
    /// </summary>
    /// <param name="text"></param>
    /// <param name="pos_y"></param>
    /// <param name="pos_x"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static bool ButtonSimple(string text, ref int pos_y, int pos_x = 0, int width = 0, int height = 0)
    {
        int _width  = ConvertWidth(width);
        int _height = ConvertHeight(height);

        bool on =  Button(text, new Rect(pos_x, pos_y, _width, _height), false);
        // Moves down by the scaled height, not the requested one, so stacked buttons stay flush on
        // any screen.
        pos_y += _height;
        return on;
    }

    /// <summary>
    /// GUIボタンの簡易版
    /// サイズ未指定時は標準のサイズが適応
    /// </summary>
    /// <param name="text"></param>
    /// <param name="pos_y"></param>
    /// <param name="pos_x"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static bool ButtonSimple(string text, int pos_y, int pos_x = 0, int width = 0, int height = 0)
    {
        return  ButtonSimple(text, ref pos_y, pos_x, width, height);
    }

    /// <summary>
    /// GUIリピートボタンの簡易版
    /// サイズ未指定時は標準のサイズが適応
    /// </summary>
    /// <param name="text"></param>
    /// <param name="pos_y"></param>
    /// <param name="pos_x"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static bool RepeatButtonSimple(string text, ref int pos_y, int pos_x = 0, int width = 0, int height = 0)
    {
        int _width  = ConvertWidth(width);
        int _height = ConvertHeight(height);

        bool on = Button(text, new Rect(pos_x, pos_y, _width, _height), true);
        pos_y += _height;

        // リピート処理　REPEAT_BETWEEN回に1回だけ有効
        if (on)
        {
            // While held, only the first of every REPEAT_BETWEEN frames reports true; with 5,
            // frames 0, 5, 10 and so on fire.
            on = (repeat_cnt++ % REPEAT_BETWEEN == 0);
        }
        // One counter is shared by all repeat buttons, so holding two at once splits the rhythm
        // between them.
        if (repeat_cnt >= REPEAT_BETWEEN)
        {
            repeat_cnt = 0;
        }

        return on;
    }

    /// <summary>
    /// GUIリピートボタンの簡易版
    /// サイズ未指定時は標準のサイズが適応
    /// </summary>
    /// <param name="text"></param>
    /// <param name="pos_y"></param>
    /// <param name="pos_x"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static bool RepeatButtonSimple(string text, int pos_y, int pos_x = 0, int width = 0, int height = 0)
    {
        return  RepeatButtonSimple(text, ref pos_y, pos_x, width, height);
    }

    /// <summary>
    /// 指定した型の分だけ自動でボタンを作成
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="pos_y"></param>
    /// <param name="press"></param>
    /// <returns></returns>
    public static bool Buttons<T>(ref int pos_y, ref T press)
    {
        
        bool on = false;
        // T is expected to be an enum; Enum.GetValues throws for any other type.
        foreach (T val in System.Enum.GetValues(typeof(T)))
        {
            // Every button is still drawn after one fires; press takes the first pressed value in
            // enum order.
            if (ButtonSimple(val.ToString(), ref pos_y) && !on)
            {
                press = val;
                on = true;
            }
        }
        
        return on;
    }

    /// <summary>
    /// ボタン
    /// </summary>
    /// <param name="text"></param>
    /// <param name="rect"></param>
    /// <param name="repeat"></param>
    /// <returns></returns>
    public static bool Button(string text, Rect rect, bool repeat)
    {
        if (!repeat)
        {
            return GUI.Button(rect, text);
        }
        else
        {
            return GUI.RepeatButton(rect, text);
        }
    }

    /// <summary>
    /// 横幅変換
    /// </summary>
    /// <param name="width"></param>
    /// <returns></returns>
    public static int ConvertWidth(int width)
    {
        float fWidth = (float)0.2;
        // Zero or a negative width selects the default; the value is in virtual pixels out of
        // 1136.
        if (width <= 0)
        {
            fWidth = ((float)DEFAULT_WIDTH / GameDefine.SCREEN_W);
        }
        else
        {
            fWidth = ((float)width / GameDefine.SCREEN_W);
        }
        // Example: the default 220 on a 2048-wide screen gives 220 / 1136 × 2048 ≈ 396 pixels, cut
        // down to an integer.
        return (int)(fWidth * Screen.width);
    }
    /// <summary>
    /// 縦幅変換
    /// </summary>
    /// <param name="height"></param>
    /// <returns></returns>
    public static int ConvertHeight(int height)
    {
        float fHeight = (float)0.2;
        if (height <= 0)
        {
            fHeight = ((float)DEFAULT_HEIGHT / GameDefine.SCREEN_H);
        }
        else
        {
            fHeight = ((float)height / GameDefine.SCREEN_H);
        }
        // Example: the default 42 on a 1536-high screen gives 42 / 639 × 1536 ≈ 100 pixels.
        return (int)(fHeight * Screen.height);
    }

    /// <summary>
    /// ボタンの色を指定できる
    /// </summary>
    /// <param name="position"></param>
    /// <param name="text"></param>
    /// <param name="color"></param>
    /// <returns></returns>
    public static bool ButtonColor(Rect position, string text, Color color)
    {
        // Builds on the label style, so the button draws without the usual button background.
        GUIStyle style = new GUIStyle(GUI.skin.label);
        style.normal.textColor = color;
        return GUI.Button(position, text, style);
    }

    /// <summary>
    /// ボタンの色を指定できる
    /// </summary>
    /// <param name="text"></param>
    /// <param name="color"></param>
    /// <param name="pos_y"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static bool ButtonColor(string text, Color color, ref int pos_y, int width = 100, int height = 30)
    {
        bool ret = ButtonColor(new Rect(0, pos_y, width, height), text, color);
        pos_y += height;
        return ret;
    }

    /// <summary>
    /// ボタンの色を指定できる
    /// </summary>
    /// <param name="text"></param>
    /// <param name="color"></param>
    /// <param name="pos_y"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static bool ButtonColor(string text, Color color, int pos_y, int width = 100, int height = 30)
    {
        return (ButtonColor(text, color, ref pos_y, width, height));
    }

    /// <summary>
    /// 種々のUIを作ることができるGUIStyle
    /// </summary>
    /// <param name="style"></param>
    /// <param name="font_size"></param>
    /// <param name="font_style"></param>
    /// <param name="font"></param>
    public static void SetGUIStyle(GUIStyle style, int font_size, FontStyle font_style = FontStyle.Normal, Font font = null)
    {
        style.fontSize  = font_size;
        style.fontStyle = font_style;

        if (font != null)
        {
            style.font = font;
        }
    }

    /// <summary>
    /// 標準のGUIの大きさを設定
    /// </summary>
    public static void InitDefaultGUISkin()
    {
        // Screens no wider than 16:9 size text from width, wider ones from height, so text stays
        // about the same size relative to the 16:9 area.
        bool iPhone = ((float)Screen.width / Screen.height) <= 1.7777f;
        if(iPhone)
        {
            font_size = (int)(Screen.width * 0.027f);
        }
        else
        {
            font_size = (int)(Screen.height * 0.032f);
        }

        // Changes the shared GUI.skin styles, so this should be called from OnGUI, where GUI.skin
        // can be used.
        SetGUIStyle(GUI.skin.label, font_size, FontStyle.Normal);
        SetGUIStyle(GUI.skin.button, font_size, FontStyle.Normal);
        // Text fields get 1.5 times the font and boxes 1.2 times; the casts cut any fraction.
        SetGUIStyle(GUI.skin.textField, (int)(font_size * 1.5f), FontStyle.Normal);
        SetGUIStyle(GUI.skin.textArea, font_size, FontStyle.Normal);
        SetGUIStyle(GUI.skin.box, (int)(font_size * 1.2f), FontStyle.Normal);
        SetGUIStyle(GUI.skin.toggle, font_size, FontStyle.Normal);
    }
}
