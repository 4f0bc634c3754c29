/*
 * Keeps a name-keyed registry of scene cameras and applies camera changes through it. On Start it
 * finds every active Camera, stores it under its GameObject name and snapshots its settings into a
 * CCameraParam under the same name, so the two dictionaries share keys as long as cameras enter
 * and leave through AddCamera, RemoveCamera and ClearCamera. The name-based setters look a camera
 * up and mostly do nothing for unknown names, while the static helpers work on a Camera directly.
 * The stored CCameraParam also carries the shake state that Update reads each frame, and
 * ResetCameraParam writes the snapshot back to the camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

////////////////////////////////////////
/// <summary>
/// カメラ管理システム
/// カメラの操作の一括管理を行う
/// </summary>
////////////////////////////////////////
public class CCameraControl : MonoBehaviour {

    /// <summary>
    /// インスタンス
    /// </summary>
    protected static CCameraControl instance;
    /// <summary>
    /// インスタンスアクセサー
    /// </summary>
    public static CCameraControl Instance
    {
        // Searches the scene only while the cached reference compares equal to null, so later
        // calls return the cached component; when no controller exists it logs an error and
        // returns null.
        get
        {
            // インスタンスがない場合は探す
            if (instance == null)
            {
                instance = (CCameraControl)FindObjectOfType(typeof(CCameraControl));

                // それでもなかったらエラー
                if (instance == null)
                {
                    Debug.LogError("Instance Error");
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Destroys the whole GameObject holding the controller, not only this component, and clears
    /// the cache so the next Instance access searches the scene again.
    /// </summary>
    public static void DeleteInstance()
    {
        if (instance != null)
        {
            GameObject.Destroy(instance.gameObject);
        }
        instance = null;
    }
    
    //--------------------------------------------


    /// <summary>
    /// カメラリスト
    /// </summary>
    protected Dictionary<string, Camera> m_cameraList = new Dictionary<string, Camera>();

    /// <summary>
    /// カメラ初期状態パラメータ
    /// </summary>
    public class CCameraParam
    {
        /// <summary>
        /// 位置
        /// </summary>
        public Vector3 m_position;
        /// <summary>
        /// 回転
        /// </summary>
        public Vector3 m_rotation;
        /// <summary>
        /// 拡大
        /// </summary>
        public Vector3 m_scale;

        /// <summary>
        /// 背景色
        /// </summary>
        public Color m_bgColor;

        /// <summary>
        /// ビューポート
        /// </summary>
        public Rect m_viewport;
        
        /// <summary>
        /// ニアクリップ
        /// </summary>
        public float m_nearClip;
        /// <summary>
        /// ファークリップ
        /// </summary>
        public float m_farClip;

        /// <summary>
        /// FOV
        /// </summary>
        public float m_fov;

        /// <summary>
        /// 正射影
        /// </summary>
        public bool m_ortho;
        /// <summary>
        /// 正射影のSize
        /// </summary>
        public float m_orthoSize;

        /// <summary>
        /// 描画順
        /// </summary>
        public float m_depth;

        /// <summary>
        /// HDR
        /// </summary>
        public bool m_hdr;

        /// <summary>
        /// シェイク中?
        /// </summary>
        public bool m_shake;

        /// <summary>
        /// シェイク振り幅
        /// </summary>
        public Vector3 m_shakeVec;

        /// <summary>
        /// シェイク開始時点でのカメラの位置
        /// </summary>
        public Vector3 m_shakeBackup;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CCameraParam()
        {

        }
        /// <summary>
        /// 引数ありコンストラクタ
        /// </summary>
        /// <param name="position"></param>
        /// <param name="rotation"></param>
        /// <param name="scale"></param>
        /// <param name="bgColor"></param>
        /// <param name="viewport"></param>
        /// <param name="nearClip"></param>
        /// <param name="farClip"></param>
        /// <param name="fov"></param>
        /// <param name="ortho"></param>
        /// <param name="orthoSize"></param>
        /// <param name="depth"></param>
        /// <param name="hdr"></param>
        public CCameraParam(Vector3 position,
                            Vector3 rotation,
                            Vector3 scale,
                            Color bgColor,
                            Rect viewport,
                            float nearClip,
                            float farClip,
                            float fov,
                            bool ortho,
                            float orthoSize,
                            float depth,
                            bool hdr)
        {
            // Copies the twelve camera settings; the shake fields keep their defaults, so a
            // parameter built here starts with no shake running.
            m_position = position;
            m_rotation = rotation;
            m_scale = scale;
            m_bgColor = bgColor;
            m_viewport = viewport;
            m_nearClip = nearClip;
            m_farClip = farClip;
            m_fov = fov;
            m_ortho = ortho;
            m_orthoSize = orthoSize;
            m_depth = depth;
            m_hdr = hdr;
        }
    }

    /// <summary>
    /// カメラ初期状態パラメータリスト
    /// </summary>
    protected Dictionary<string, CCameraParam> m_cameraParams = new Dictionary<string, CCameraParam>();


    /// <summary>
    /// 起動
    /// </summary>
    void Awake()
    {
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Start()
    {
        // Registration happens here, so cameras created or activated later are only known once
        // SearchCamera runs again or AddCamera is called for them.
        SearchCamera();
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        // Runs every frame; while a camera is shaking this rewrites its localPosition from the
        // shake base, so SetCameraPosition or SetCameraMove on that camera is overwritten on the
        // next frame.
        UpdateCameraShake();
    }

    /// <summary>
    /// カメラリストを初期化
    /// </summary>
    public void SearchCamera()
    {
        // Clearing first lets SearchCamera be called repeatedly without AddCamera meeting keys
        // that are already present. It also drops every stored snapshot along with its shake
        // state, leaving a shaking camera wherever it last was.
        ClearCamera();

        // FindObjectsOfType returns only active objects, so a camera switched off through
        // SetCameraEnable(name, false) disappears from both dictionaries after a rescan.
        Camera[] objs = FindObjectsOfType(typeof(Camera)) as Camera[];

        foreach(Camera camera in objs) 
        {
            // Keys are GameObject names: two cameras sharing a name make Dictionary.Add throw
            // ArgumentException partway through the loop, and only the cameras added before that
            // point are registered.
            AddCamera(camera);
        }
    }

    /// <summary>
    /// カメラの取得
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <returns>カメラ</returns>
    public Camera GetCamera(string name)
    {
        Camera camera = null;

        // Unknown names give null instead of throwing, which most setters below use to skip
        // silently. A null name makes ContainsKey throw ArgumentNullException.
        if (m_cameraList.ContainsKey(name))
        {
            camera = m_cameraList[name];
        }

        return camera;
    }

    /// <summary>
    /// カメラ初期状態パラメータの取得
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <returns></returns>
    public CCameraParam GetCameraParam(string name)
    {
        CCameraParam param = null;

        // Returns the stored object itself, so changes made to it, by SaveCameraPosition or the
        // shake methods, change what ResetCameraParam later restores.
        if (m_cameraParams.ContainsKey(name))
        {
            param = m_cameraParams[name];
        }

        return param;
    }

    /// <summary>
    /// カメラの追加
    /// </summary>
    /// <param name="camera">カメラ</param>
    public void AddCamera(Camera camera)
    {
        // Both dictionaries are filled under the same key; UpdateCameraShake and ResetCameraParam
        // index one with the other's keys, so they must stay in step. The snapshot reflects the
        // camera's state at the moment it is added.
        m_cameraList.Add(camera.name, camera);
        m_cameraParams.Add(camera.name, GetCameraParam(camera));
    }

    /// <summary>
    /// カメラの削除
    /// </summary>
    /// <param name="camera">カメラ</param>
    public void RemoveCamera(Camera camera)
    {
        // Removing a name that is not registered leaves both dictionaries unchanged.
        m_cameraList.Remove(camera.name);
        m_cameraParams.Remove(camera.name);
    }

    /// <summary>
    /// カメラ全削除
    /// </summary>
    public void ClearCamera()
    {
        m_cameraList.Clear();
        m_cameraParams.Clear();
    }

    /// <summary>
    /// カメラの有効化・無効化
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="enable">有効化</param>
    public void SetCameraEnable(string name, bool enable)
    {
        Camera camera = GetCamera(name);

        if (camera != null)
        {
            // Activates or deactivates the whole GameObject, including its children and other
            // components; the camera stays registered either way.
            camera.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// カメラの位置設定
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="position">位置</param>
    public void SetCameraPosition(string name, Vector3 position)
    {
        Camera camera = GetCamera(name);

        if (camera != null)
        {
            camera.transform.localPosition = position;
        }
    }

    /// <summary>
    /// カメラの位置の移動
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="position">移動量</param>
    public void SetCameraMove(string name, Vector3 position)
    {
        Camera camera = GetCamera(name);

        if (camera != null)
        {
            // Adds the offset to the parent-relative position; e.g. (1, 0, 0) moved by (0, 2, 0)
            // ends at (1, 2, 0).
            camera.transform.localPosition += position;
        }
    }

    /// <summary>
    /// カメラ現在位置を保存
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <returns>現在のカメラパラメータ</returns>
    public CCameraControl.CCameraParam SaveCameraPosition(string name)
    {
        Camera camera = GetCamera(name);

        // Requires a registered name. The current local position is written into the stored
        // snapshot, so the next ResetCameraParam brings the camera back here.
        CCameraControl.CCameraParam param = GetCameraParam(name);
        param.m_position = new Vector3(camera.transform.localPosition.x, camera.transform.localPosition.y, camera.transform.localPosition.z);

        return param;
    }

    /// <summary>
    /// カメラの位置を保存
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="position">位置</param>
    /// <returns></returns>
    public CCameraControl.CCameraParam SaveCameraPosition(string name, Vector3 position)
    {
        Camera camera = GetCamera(name);

        CCameraControl.CCameraParam param = GetCameraParam(name);
        // Writes the given position into the snapshot without moving the camera; it takes effect
        // only when ResetCameraParam applies the snapshot.
        param.m_position = new Vector3(position.x, position.y, position.z);

        return param;
    }

    /// <summary>
    /// カメラの位置揺れ開始
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="position">揺れ幅</param>
    public void StartCameraShake(string name, Vector3 position)
    {
        Camera camera = GetCamera(name);

        CCameraControl.CCameraParam param = GetCameraParam(name);

        // Requires a registered name. The shake state lives in the snapshot object, so
        // KeepCameraParam or SearchCamera replacing that object stops the shake without restoring
        // the position.
        param.m_shake = true;
        param.m_shakeVec = position;
        // UpdateCameraShake offsets from this base every frame, so offsets never accumulate.
        // Starting again while already shaking records the currently displaced position as the new
        // base.
        param.m_shakeBackup = camera.transform.localPosition;
    }

    /// <summary>
    /// カメラの位置揺れ終了
    /// </summary>
    /// <param name="name">GameObject名</param>
    public void EndCameraShake(string name)
    {
        Camera camera = GetCamera(name);

        CCameraControl.CCameraParam param = GetCameraParam(name);

        // Only a shaking camera is moved back, so calling this with no shake running leaves the
        // camera where it is; ResetCameraParam calls it for every camera on that basis.
        if (param.m_shake)
        {
            camera.transform.localPosition = new Vector3(param.m_shakeBackup.x, param.m_shakeBackup.y, param.m_shakeBackup.z);
            // Clearing the flag stops UpdateCameraShake from moving the camera again.
            param.m_shake = false;
            param.m_shakeVec = new Vector3(0, 0, 0);
            param.m_shakeBackup = new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// 位置揺れ更新
    /// </summary>
    void UpdateCameraShake()
    {
        foreach (KeyValuePair<string, Camera> pair in m_cameraList)
        {
            string name = pair.Key;

            // Indexes m_cameraParams with a key from m_cameraList, which works only while both
            // dictionaries share their keys.
            if (m_cameraParams[name].m_shake)
            {
                Camera camera = GetCamera(name);

                CCameraControl.CCameraParam param = GetCameraParam(name);

                // Each axis gets an independent value from Random.Range(-a, a), both ends
                // inclusive; e.g. amplitude (0.2, 0, 0) on base (1, 2, 3) puts x anywhere in
                // 0.8..1.2 while y and z stay at 2 and 3.
                Vector3 add = new Vector3(UnityEngine.Random.Range(-param.m_shakeVec.x, param.m_shakeVec.x),
                                          UnityEngine.Random.Range(-param.m_shakeVec.y, param.m_shakeVec.y),
                                          UnityEngine.Random.Range(-param.m_shakeVec.z, param.m_shakeVec.z));
                camera.transform.localPosition = param.m_shakeBackup + add;
            }
        }
    }

    /// <summary>
    /// 背景色の設定
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="col">背景色</param>
    public void SetBackGroundColor(string name, Color col)
    {
        Camera camera = GetCamera(name);

        camera.backgroundColor = col;
    }

    /// <summary>
    /// 回転設定
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="rotation">回転</param>
    public void SetCameraRotation(string name, Quaternion rotation)
    {
        Camera camera = GetCamera(name);

        if (camera != null)
        {
            camera.transform.localRotation = rotation;
        }
    }

    /// <summary>
    /// 回転設定
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="vec">回転</param>
    public void SetCameraRotation(string name, Vector3 vec)
    {
        Camera camera = GetCamera(name);

        if (camera != null)
        {
            // Euler angles in degrees, applied relative to the parent; Unity applies them in Z, X,
            // Y order.
            camera.transform.localRotation = Quaternion.Euler(vec);
        }
    }

    /// <summary>
    /// カメラを向ける
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="target">向ける座標</param>
    public void SetCameraLookAt(string name, Vector3 target)
    {
        SetCameraLookAt(name, target, Vector3.up);
    }

    /// <summary>
    /// カメラを向ける
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="target">向ける座標</param>
    /// <param name="up"></param>
    public void SetCameraLookAt(string name, Vector3 target, Vector3 up)
    {
        Camera camera = GetCamera(name);

        if (camera != null)
        {
            // LookAt turns the camera toward a world-space point, whatever its parent's rotation.
            camera.transform.LookAt(target, up);
        }
    }

    /// <summary>
    /// カメラを向ける
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="t">向ける対象のTransform</param>
    /// <param name="add">調整値</param>
    public void SetCameraLookAt(string name, Transform t, Vector3 add)
    {
        Camera camera = GetCamera(name);

        if (camera != null)
        {
            // Aims at the target's world position shifted by a world-space offset, with world up
            // as the up hint; e.g. a transform at the origin with add (0, 1.5, 0) is looked at 1.5
            // units above it.
            camera.transform.LookAt(t.position + add);
        }
    }

    /// <summary>
    /// 拡大設定
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="scale">拡大</param>
    public void SetCameraScale(string name, Vector3 scale)
    {
        Camera camera = GetCamera(name);

        if (camera != null)
        {
            camera.transform.localScale = scale;
        }
    }

    /// <summary>
    /// 描画深度を設定
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="depth">描画深度</param>
    public void SetCameraDepth(string name, float depth)
    {
        Camera camera = GetCamera(name);

        if (camera != null)
        {
            // Cameras with a higher depth render later, on top of those with a lower depth.
            camera.depth = depth;
        }
    }

    /// <summary>
    /// FOVを設定
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="fov">視野角</param>
    public void SetCameraFOV(string name, float fov)
    {
        Camera camera = GetCamera(name);

        if (camera != null)
        {
            // Vertical field of view in degrees; it changes the picture only for perspective
            // cameras.
            camera.fieldOfView = fov;
        }
    }

    /// <summary>
    /// ニアクリップを設定
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="nearClip">ニアクリップ</param>
    public void SetCameraNearClip(string name, float nearClip)
    {
        Camera camera = GetCamera(name);

        if (camera != null)
        {
            camera.nearClipPlane = nearClip;
        }
    }

    /// <summary>
    /// ファークリップを設定
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="farClip">ファークリップ</param>
    public void SetCameraFarClip(string name, float farClip)
    {
        Camera camera = GetCamera(name);

        if (camera != null)
        {
            camera.farClipPlane = farClip;
        }
    }

    /// <summary>
    /// カメラが写す領域を設定
    /// Unity画面座標用
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="width">写したい横幅</param>
    /// <param name="height">写したい縦幅</param>
    public void SetCameraAspect(string name, float width, float height)
    {
        Camera camera = GetCamera(name);
        // An unknown name passes null, which the static overload ignores.
        SetCameraAspect(camera, width, height);
    }

    /// <summary>
    /// カメラが写す領域を設定
    /// Unity画面座標用
    /// </summary>
    /// <param name="camera">カメラ</param>
    /// <param name="width">写したい横幅</param>
    /// <param name="height">写したい縦幅</param>
    public static void SetCameraAspect(Camera camera, float width, float height)
    {
        if (camera != null)
        {
            // Fits the requested width × height area into the screen with one uniform factor,
            // leaving equal bars on the axis that has room to spare.
            float scaleWidth = Screen.width / width;
            float scaleHeight = Screen.height / height;

            // E.g. a 1920×1080 screen and a 1136×640 area give ratios 1.690 and 1.6875, so the
            // scale is 1.6875 and the fitted area 1917×1080.
            float scale = Math.Min(scaleWidth, scaleHeight);
            float cameraWidth = width * scale;
            float cameraHeight = height * scale;

            float viewWidth = cameraWidth;
            float viewHeight = cameraHeight;
            // viewTop holds the horizontal margin and viewLeft the vertical one, and they become
            // rect x and y; in the example viewTop = (1920 − 1917) / 2 = 1.5 and viewLeft = 0.
            float viewTop = (Screen.width - cameraWidth) / 2;
            float viewLeft = (Screen.height - cameraHeight) / 2;

            Rect viewPort = new Rect(0f, 0f, 1f, 1f);
            // Turns pixels into the 0..1 fractions Camera.rect uses; the example gives x ≈
            // 0.00078, y = 0, width ≈ 0.9984 and height 1.
            viewPort.x = viewTop / Screen.width;
            viewPort.y = viewLeft / Screen.height;
            viewPort.width = viewWidth / Screen.width;
            viewPort.height = viewHeight / Screen.height;
            Debug.Log(viewPort);

            camera.rect = viewPort;
            // Half the requested height, so an orthographic camera shows exactly height world
            // units vertically; e.g. 640 gives a size of 320.
            camera.orthographicSize = height / 2;
        }
    }

    /// <summary>
    /// カメラが写す領域を設定
    /// ビューポート用
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public void SetCameraViewport(string name, float x, float y, float width, float height)
    {
        Camera camera = GetCamera(name);
        SetCameraViewport(camera, x, y, width, height);
    }

    /// <summary>
    /// カメラが写す領域を設定
    /// ビューポート用
    /// </summary>
    /// <param name="camera">カメラ</param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public static void SetCameraViewport(Camera camera, float x, float y, float width, float height)
    {
        if (camera != null)
        {
            // Values are viewport fractions measured from the bottom-left and are stored as given.
            Rect viewPort = new Rect(0f, 0f, 1f, 1f);
            viewPort.x = x;
            viewPort.width = width;
            viewPort.y = y;
            viewPort.height = height;

            camera.rect = viewPort;
        }
    }

    /// <summary>
    /// カメラが写す領域を設定
    /// Unity画面座標用
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <param name="width">写したい横幅</param>
    /// <param name="height">写したい縦幅</param>
    /// <param name="size">ビューのサイズ</param>
    /// <param name="anchor">アンカー</param>
    public void SetCameraAspect(string name, float width, float height, Vector2 size, Vector2 anchor)
    {
        Camera camera = GetCamera(name);
        SetCameraAspect(camera, width, height, size, anchor);
    }

    /// <summary>
    /// カメラが写す領域を設定
    /// Unity画面座標用
    /// </summary>
    /// <param name="camera">カメラ</param>
    /// <param name="width">写したい横幅</param>
    /// <param name="height">写したい縦幅</param>
    /// <param name="size">ビューのサイズ</param>
    /// <param name="anchor">アンカー</param>
    public static void SetCameraAspect(Camera camera, float width, float height, Vector2 size, Vector2 anchor)
    {
        if (camera != null)
        {
            float scaleWidth = Screen.width / width;
            float scaleHeight = Screen.height / height;

            float scale = Math.Min(scaleWidth, scaleHeight);
            float cameraWidth = width * scale;
            float cameraHeight = height * scale;

            // The view rectangle is given in the same units as width and height and is scaled by
            // the same factor as the fitted area.
            float viewWidth = size.x * scale;
            float viewHeight = size.y * scale;
            // anchor places the view inside the fitted area: 0 aligns it with the left or bottom
            // edge, 1 with the right or top, 0.5 centers it. With the 1920×1080 and 1136×640
            // example, size (568, 320) and anchor (1, 1) give viewTop = 1.5 + 958.5 = 960 and
            // viewLeft = 540, so x 0.5, y 0.5, width ≈ 0.499, height 0.5.
            float viewTop = (Screen.width - cameraWidth) / 2 + (cameraWidth - viewWidth) * anchor.x;
            float viewLeft = (Screen.height - cameraHeight) / 2 + (cameraHeight - viewHeight) * anchor.y;

            Rect viewPort = new Rect(0f, 0f, 1f, 1f);
            viewPort.x = viewTop / Screen.width;
            viewPort.y = viewLeft / Screen.height;
            viewPort.width = viewWidth / Screen.width;
            viewPort.height = viewHeight / Screen.height;

            // Unlike the two-size overload, this leaves orthographicSize unchanged.
            camera.rect = viewPort;
        }
    }

    /// <summary>
    /// カメラの初期状態を保持する
    /// </summary>
    public void KeepCameraParam()
    {
        foreach (KeyValuePair<string, Camera> pair in m_cameraList)
        {
            // Replaces every snapshot with a new one from the current camera state; new objects
            // start with m_shake false, so a shake in progress stops being updated and the camera
            // keeps its last displaced position.
            m_cameraParams[pair.Key] = GetCameraParam(pair.Value);
        }
    }

    /// <summary>
    /// カメラの初期状態を保持する
    /// </summary>
    /// <param name="name">GameObject名</param>
    /// <returns>保持した状態</returns>
    public CCameraControl.CCameraParam KeepCameraParam(string name)
    {
        // Linear search over the registered cameras; an unregistered name stores nothing and
        // returns null.
        foreach (KeyValuePair<string, Camera> pair in m_cameraList)
        {
            if (name.Equals(pair.Key))
            {
                CCameraControl.CCameraParam param = GetCameraParam(pair.Value);
                // The indexer replaces the stored object, so references handed out earlier by
                // GetCameraParam(name) no longer affect later resets.
                m_cameraParams[pair.Key] = param;
                return param;
            }
        }

        return null;
    }

    /// <summary>
    /// カメラの初期状態を復元する
    /// </summary>
    public void ResetCameraParam()
    {
        foreach (KeyValuePair<string, CCameraParam> pair in m_cameraParams)
        {
            // Ending the shake first clears m_shake so Update stops overriding the position;
            // SetCameraParam then overwrites the restored base with the snapshot values.
            EndCameraShake(pair.Key);

            // Each snapshot key must also be in m_cameraList, or the indexer throws
            // KeyNotFoundException.
            SetCameraParam(m_cameraList[pair.Key], pair.Value);
        }
    }

    /// <summary>
    /// カメラの初期状態を復元する
    /// </summary>
    /// <param name="name">GameObject名</param>
    public void ResetCameraParam(string name)
    {
        foreach (KeyValuePair<string, CCameraParam> pair in m_cameraParams)
        {
            if (name.Equals(pair.Key))
            {
                EndCameraShake(pair.Key);

                SetCameraParam(m_cameraList[pair.Key], pair.Value);
                // Keys are unique, so the first match is the only one.
                break;
            }
        }
    }

    /// <summary>
    /// カメラの初期状態を取得する
    /// </summary>
    /// <param name="camera">カメラ</param>
    /// <returns>カメラそのものの状態</returns>
    public static CCameraControl.CCameraParam GetCameraParam(Camera camera)
    {
        // A null camera gives a null result.
        CCameraControl.CCameraParam param = null;

        if (camera != null)
        {
            param = new CCameraControl.CCameraParam();
            param.m_position = camera.transform.localPosition;
            // Rotation is captured as world Euler angles while position and scale are local;
            // SetCameraParam writes them back through the same properties, so the pairing stays
            // consistent.
            param.m_rotation = camera.transform.eulerAngles;
            param.m_scale = camera.transform.localScale;
            param.m_bgColor = camera.backgroundColor;
            param.m_viewport = camera.rect;
            param.m_nearClip = camera.nearClipPlane;
            param.m_farClip = camera.farClipPlane;
            param.m_fov = camera.fieldOfView;
            param.m_ortho = camera.orthographic;
            param.m_orthoSize = camera.orthographicSize;
            param.m_depth = camera.depth;
            param.m_hdr = camera.hdr;
        }

        return param;
    }

    /// <summary>
    /// カメラの初期状態を設定する
    /// </summary>
    /// <param name="camera">カメラ</param>
    /// <param name="param">カメラの状態</param>
    public static void SetCameraParam(Camera camera, CCameraParam param)
    {
        if (camera != null)
        {
            // param must not be null; its shake fields are not applied.
            camera.transform.localPosition = param.m_position;
            camera.transform.eulerAngles = param.m_rotation;
            camera.transform.localScale = param.m_scale;
            camera.backgroundColor = param.m_bgColor;
            camera.rect = param.m_viewport;
            camera.nearClipPlane = param.m_nearClip;
            camera.farClipPlane = param.m_farClip;
            camera.fieldOfView = param.m_fov;
            camera.orthographic = param.m_ortho;
            camera.orthographicSize = param.m_orthoSize;
            camera.depth = param.m_depth;
            camera.hdr = param.m_hdr;
        }
    }


    /// <summary>
    /// カメラのクリップ設定
    /// </summary>
    /// <param name="camera">カメラ</param>
    /// <param name="x">X座標</param>
    /// <param name="y">Y座標</param>
    /// <param name="w">幅</param>
    /// <param name="h">高さ</param>
    public static void SetCameraClipping(Camera camera,float x, float y,float w, float h)
    {
        // 設定値
        float VirtualWidth  = x;
        float VirtualHeight = y;
        float SpriteWidth   = w;
        float SpriteHeight  = h;

        // Both ratios are height over width, so a value below 0.5625 means a screen wider than
        // 16:9.
        float PreferAspect =  (9.0f / 16.0f);                   // アスペクト比
        float WindowRatio  =  Screen.height / (float)Screen.width;  // 画面の縦横比

        Rect rect = camera.rect;

        // x and y are offsets and w and h the size, in virtual-screen units that are divided here
        // into fractions of the screen.
        float x1 = (VirtualWidth/GameDefine.SCREEN_W);
        float y1 = (VirtualHeight/GameDefine.SCREEN_H);
        float x2 = (SpriteWidth/GameDefine.SCREEN_W);
        float y2 = (SpriteHeight/GameDefine.SCREEN_H);

        // アスペクト比による補正を行う
        if (WindowRatio < PreferAspect)
        {
            // Only on screens wider than 16:9 are the horizontal offset and width shrunk; e.g. a
            // 2436×1125 screen gives a ratio of about 0.462 and a factor of about 0.821, so a
            // width fraction of 0.5 becomes about 0.41. Vertical values are not corrected.
            x1 *= (WindowRatio / PreferAspect);
            x2 *= (WindowRatio / PreferAspect);
        }

        // X座標は左端からの座標から算出する
        rect.x = x1 + (1.0f - x2) / 2.0f;
        // Y座標は下端からの座標から算出する
        rect.y = y1 + (1.0f - y2) / 2.0f;
        // Together with the x and y above: the (1 − size) / 2 term centers the rect and the offset
        // moves it from center, e.g. width 0.5 and offset 0 give x = 0.25.
        rect.width  = x2;
        rect.height = y2;
        camera.rect = rect;
        // Half the height in virtual units, so an orthographic camera spans h world units
        // vertically.
        camera.orthographicSize = SpriteHeight / 2;
    }
}
