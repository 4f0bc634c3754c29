/*
 * Holds the state of one particle or emitter. ecb.CreateWork hands it out and ecb.FreeWork takes
 * it back, and it is chained into runtime lists by being its own MyNode. Some names share storage:
 * scale is size, inside_color is color, and outside_color is rotate_axis, so writing one name
 * overwrites the other.
 */
using UnityEngine;

public class RuntimeWork : MyNode< RuntimeWork > {
  public float time;
  public FLAG flag;
  public Vector3 position;
  public Vector3 velocity;
  public Vector3 size;
  public Quaternion rotate;
  public Vector4 rotate_axis;
  public Vector4 color;
  public Vector4 st;
  public int tex_no;
  public float spread; // カーブラインで使用
  public float radius; // カーブラインで使用
  public float offset;
  public float offset_chaos;
  public float width; // ラインタイプでメッシュ生成に使用
  public float height; // ラインタイプでメッシュ生成に使用
  public float twist; // カーブラインで使用
  public float twist_speed; // カーブラインで使用
  public float tex_time;
  public float length; // コンポジットラインタイプ、カーブラインタイプでメッシュ生成に使用
  public float inside_width; // コンポジットラインタイプでメッシュ生成に使用
  public float outside_width; // コンポジットラインタイプでメッシュ生成に使用
  public float scroll_u;
  public float scroll_v;

  // Getter, Setter
  public Vector3 scale { set { this.size = value; } get { return this.size; } }
  public Vector4 inside_color { set { this.color = value; } get { return this.color; } }
  public Vector4 outside_color { set { this.rotate_axis = value; } get { return this.rotate_axis; } }

  /// <summary>
  /// SKIP_ANIMATION stops frame advance, TWISTS_REVERSE marks a reversed twist, and the flip bits
  /// record that the st edges were swapped.
  /// </summary>
  [System.Flags]
  public enum FLAG {
    SKIP_ANIMATION   = 2,
    TWISTS_REVERSE   = 4,
    TEXTURE_FLIP_U   = 8,
    TEXTURE_FLIP_V   = 16,
  };

  /// <summary>
  /// Reset clears only time and flags; every other field keeps its value from the work's previous
  /// use, so initialisers must set whatever they later read.
  /// </summary>
  public void Reset() {
    time = 0.0f;
    flag = 0;
  }
}
