/*
 * Maps positions and sizes between a fixed virtual screen of SCREEN_W × SCREEN_H units and the
 * real screen in pixels. PosWorldToScreen and SizeWorldToScreen go from virtual to real and accept
 * an optional screen size, where -1 means the current Screen size; PosScreenToWorld and the
 * ConvertRealToVirtualScreen methods go the other way. ConvertRealToVirtualScreen keeps its center
 * offsets and scale rates in static fields and recomputes them whenever Screen's size differs from
 * the stored one.
 */
using UnityEngine;

/// <summary>
/// 座標調整クラス
/// シーンビューとバーチャル画面での調整する
/// </summary>
public class CPositionConvert
{
    /// <summary>
    /// Screen size last seen by ConvertRealToVirtualScreen; starting at 0 makes the first call
    /// compute the rates.
    /// </summary>
    static int screen_width = 0;
    static int screen_height = 0;
    static bool initilized = false;
    static Vector2 real_ofs = Vector2.zero;
    static Vector2 virtual_ofs = Vector2.zero;
    static Vector2 rate = Vector2.zero;
    public const int SCREEN_W = 1136;
    public const int SCREEN_H = 639;


    /// <summary>
    /// 座標を変換する
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="scrW"></param>
    /// <param name="scrH"></param>
    /// <returns></returns>
    public static Vector2 PosWorldToScreen(float x, float y, float scrW = -1, float scrH = -1)
    {		
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;

        // 倍率を求める
        // 上・下で開いているのでX軸に合わせる
        if (scrW != -1)
        {
            screenWidth = scrW;
        }
        if (scrH != -1)
        {
            screenHeight = scrH;
        }
        Vector2 pos = new Vector2(x,y);
        // 解像度サイズ調整用
        float fAspectH = screenHeight / screenWidth;
        // Virtual height that the real aspect gives at the virtual width; comparing it with
        // SCREEN_H picks the axis to fit. A 1920×1080 screen gives exactly 639 and takes the else
        // branch.
        float vhRate_H = fAspectH * SCREEN_W;
        // 解像度サイズ調整用
        float fAspectW = screenWidth / screenHeight;
        float vwRate_W = fAspectW * SCREEN_H;
        // 画素情報
        float a1 = screenWidth / SCREEN_W;
        float b1 = screenHeight / SCREEN_H;
        float c1 = System.Math.Min(a1, b1);

        // 解像度が低く横幅が小さい時の対応
        // 倍率をもとめる
        if (vhRate_H < SCREEN_H)
        {
            // 場所を調整する
            
            float poslocalX = pos.x - 568;
            // On a screen wider than the virtual one, heights are matched and x is re-centered on
            // a wider virtual width; e.g. on 2436×1125 vwRate_W ≈ 1383.6, so x = 568 becomes 691.8
            // and then 1218, the screen center.
            pos.x = poslocalX + (vwRate_W / 2);

            // 本来の位置計算
            pos.x = pos.x / vwRate_W * screenWidth;
            pos.y = pos.y / SCREEN_H * screenHeight;            
        }
        // 解像度が高く，横幅が大きい時の対応
        // 倍率をもとめる
        else
        {
            // 場所を調整する
            
            float poslocalY = pos.y - 319.5f;
            // Otherwise widths are matched and y is re-centered on a taller virtual height; at
            // 1920×1080 the shift cancels out and (568, 319.5) maps to (960, 540).
            pos.y = poslocalY + vhRate_H / 2;

            // 本来の位置計算
            pos.y = pos.y / vhRate_H * screenHeight;
            pos.x = pos.x / SCREEN_W * screenWidth;            
        }

        return pos;
    }

    /// <summary>
    /// サイズを変換する
    /// </summary>
    /// <param name="w"></param>
    /// <param name="h"></param>
    /// <param name="scrW"></param>
    /// <param name="scrH"></param>
    /// <returns></returns>
    public static Vector2 SizeWorldToScreen(float w, float h, float scrW = -1, float scrH = -1)
    {		
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        
        // 倍率を求める
        // 上・下で開いているのでX軸に合わせる
        if (scrW != -1)
        {
            screenWidth = scrW;
        }
        if (scrH != -1)
        {
            screenHeight = scrH;
        }
        Vector2 pos;
        float a1 = screenWidth / SCREEN_W;
        float b1 = screenHeight / SCREEN_H;
        float c1 = System.Math.Min(a1, b1);
        // One uniform factor, the smaller ratio, scales both sides, truncated to whole pixels; at
        // 1920×1080 the factor is about 1.690, so a width of 100 becomes 169.
        pos.x = (int)(w * c1);
        pos.y = (int)(h * c1);        
        return (pos);
    }
    
    /// <summary>
    /// カーソル座標を変換する
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public static Vector2 PosScreenToWorld(float x, float y)
    {		
    	Vector2 pos = new Vector2(x, y);

        float virtualW = SCREEN_W;
        float virtualH = SCREEN_H;
        float fAspect = virtualW / virtualH;
        float vhRate_H = fAspect * Screen.width;

        float poslocalY = pos.y - Screen.height / 2f;
        pos.y = poslocalY + vhRate_H / 2;
                    
        // The screen center maps to (0, 0): poslocalY is 0, y becomes vhRate_H / 2, and after
        // scaling x = 319.5 and y = 568, which the next two lines subtract. x is scaled by the
        // virtual height and y by the virtual width.
        pos.x = pos.x / Screen.width * virtualH;         
        pos.y = pos.y / vhRate_H * virtualW;         
    	pos.x += - virtualH / 2;
        pos.y += - virtualW / 2;
        
        return pos;
    }

    /// <summary>
    /// X座標を調整
    /// </summary>
    /// <param name="x"></param>
    /// <returns></returns>
    public static float ConvertRealToVirtualScreenX(float x)
    {
        // The other axis is passed as 0; axes are converted independently, so it does not change
        // the result.
        return ConvertRealToVirtualScreen(new Vector2(x, 0)).x;
    }

    /// <summary>
    /// Y座標を調整
    /// </summary>
    /// <param name="y"></param>
    /// <returns></returns>
    public static float ConvertRealToVirtualScreenY(float y)
    {
        return ConvertRealToVirtualScreen(new Vector2(0, y)).y;
    }

    /// <summary>
    /// XY座標を調整
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public static Vector2 ConvertRealToVirtualScreen(Vector2 pos)
    {
        // スクリーンサイズが変わったかどうか
        if (CheckScreenSizeChanged())
        {
            // Storing the new size keeps the check false until the screen changes again.
            screen_width = Screen.width;
            screen_height = Screen.height;
            initilized = true;

            InitializeRate();
        }

        // 初期化していない場合
        if (!initilized)
        {
            // Also computes the rates when the stored size already matched on the first call, as
            // with a 0×0 screen.
            initilized = true;
            InitializeRate();
        }

        // ずらす
        pos -= real_ofs;

        // 比率調整
        pos = new Vector2(pos.x * rate.x, pos.y * rate.y);

        // 中心位置調整
        pos += virtual_ofs;

        return pos;
    }

    /// <summary>
    /// レートと中心点を初期化
    /// </summary>
    private static void InitializeRate()
    {
        real_ofs = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        virtual_ofs = new Vector2(SCREEN_W * 0.5f, SCREEN_H * 0.5f);

        // Centers are aligned and each axis scales on its own, so the mapping stretches rather
        // than letterboxes; at 1920×1080 both rates are about 0.5917 and pixel (1920, 1080)
        // becomes (1136, 639).
        rate = new Vector2((float)SCREEN_W / Screen.width, (float)SCREEN_H / Screen.height);
    }

    /// <summary>
    /// スクリーンサイズが変わったかどうかチェック
    /// </summary>
    /// <returns></returns>
    private static bool CheckScreenSizeChanged()
    {
        if (screen_width != Screen.width || screen_height != Screen.height)
        {
            return (true);
        }
        else
        {
            return (false);
        }
    }
}
