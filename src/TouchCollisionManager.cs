/*
 * Keeps named touch areas, circles or rectangles, each backed by a hidden primitive whose world
 * position is the area's centre. Callers register areas with the CreateCollision overloads and
 * move or resize them later by name. Every LateUpdate, each area's state is reset, and then those
 * containing touch 0 from TouchScreen get that touch's state. Other scripts read the result
 * through GetCollisionState. Areas are removed silently or with an OnRemoveCollision message to
 * their parent object, and all of them go when the manager is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TouchCollisionManager : MonoBehaviour
{
    public enum CollisionType : int
    {
        Circle,
        Rectangle
    }

    /// <summary>
    /// One named hit area. trans is its requested position and size its hit-test extent; for Circle
    /// only size.x counts, as a diameter. state is rewritten by LateUpdate every frame.
    /// </summary>
    public class CollisionInfo
    {
        public string name;
        public CollisionType type;
        public Vector2 trans;
        public Vector2 size;
        public TouchScreen.TouchState state;
        /// <summary>
        /// An entry whose primitive is null is dropped by LateUpdate the next time a touch is
        /// present.
        /// </summary>
        public GameObject primitive;
        public CollisionInfo(GameObject root, string name, CollisionType type, Vector2 trans, Vector2 size)
        {
            this.name = name;
            this.type = type;
            this.trans = trans;
            this.size = size;
            CreateHitBox(root, name);
        }

        /// <summary>
        /// primitive is always null when this is called from the constructor, so a new sphere or
        /// cube is made for each entry.
        /// </summary>
        private void CreateHitBox(GameObject root, string name)
        {
            if (primitive == null)
            {
                if (type == CollisionType.Circle)
                {
                    primitive = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                }
                else if (type == CollisionType.Rectangle)
                {
                    primitive = GameObject.CreatePrimitive(PrimitiveType.Cube);
                }
            }

            // Removes the cube's BoxCollider; the hit test in LateUpdate is done with arithmetic
            // and does not use colliders.
            if (primitive.GetComponent<BoxCollider>() != null)
            {
                GameObject.Destroy(primitive.GetComponent<BoxCollider>());
            }
            // Under a root, the box sits at z -1 in root-local space and moves with the root.
            // Without a root, the local position is a world position, placed at z -200.
            if (root != null)
            {
                primitive.transform.parent = root.transform;
                primitive.transform.localPosition = new Vector3(trans.x, trans.y, -1f);
            }
            else
            {
                primitive.transform.localPosition = new Vector3(trans.x, trans.y, -200f);
            }
            primitive.transform.localScale = new Vector3(size.x, size.y, 1f);


            // Kept inactive so it is not drawn; its transform can still be moved and is still read
            // by the hit test.
            primitive.SetActive(false);
            primitive.name = "collision_" + name;
        }

        // 破棄された判定。エディタビルドでGameObject破棄後にアプリケーションを終了してもエラーが発生する対処用パッチ。
        private bool IsDestroiedObject(GameObject obj)
        {
            // A referenced but already destroyed object throws MissingReferenceException here,
            // which counts as destroyed. A NullReferenceException counts as not destroyed.
            try
            {
                return obj.gameObject == null;
            }
            catch (System.NullReferenceException)
            {
                return false;
            }
            catch (MissingReferenceException)
            {
                return true;
            }
        }

        /// <summary>
        /// Destroys the box without notifying its parent. The IsDestroiedObject check keeps it from
        /// touching an object that Unity has already destroyed.
        /// </summary>
        public void DestroyHitBox()
        {
            if (primitive != null && (IsDestroiedObject(primitive) == false))
            {
                if (primitive != null)
                {
                    GameObject.Destroy(primitive);
                }
                primitive = null;
            }
        }
        /// <summary>
        /// Like DestroyHitBox, but first sends OnRemoveCollision to the box's parent so its owner
        /// learns the area is gone. When the parent is inactive, only a log line is written.
        /// </summary>
        public void DestroyHitBoxSendMessage()
        {
            if (primitive != null && (IsDestroiedObject(primitive) == false))
            {
                if (primitive != null)
                {
                    if (primitive.transform.parent != null && primitive.transform.parent.gameObject != null)
                    {
                        if (primitive.transform.parent.gameObject.activeSelf == true)
                        {
                            primitive.transform.parent.gameObject.SendMessage("OnRemoveCollision");
                        }
                        else
                        {
                            Debug.Log("Failed SendMessage(\"OnRemoveCollision\") gameObject is not active");
                        }
                    }
                    GameObject.Destroy(primitive);
                }
                primitive = null;
            }
        }
    }

    protected static TouchCollisionManager instance;

    public Material hit_box_material;

    public bool DEBUG_DRAW_HIT_BOX = false;

    /// <summary>
    /// Keyed by the caller's name, so each name holds one area, and CreateCollision replaces an
    /// existing entry.
    /// </summary>
    private Dictionary<string, CollisionInfo> m_CollisionInfoList = new Dictionary<string, CollisionInfo>();

    /// <summary>
    /// Finds the component in the scene on first use. It returns null if none exists, because no
    /// instance is created on demand.
    /// </summary>
    public static TouchCollisionManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (TouchCollisionManager)FindObjectOfType(typeof(TouchCollisionManager));
            }
            return TouchCollisionManager.instance;
        }
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so changes made by the caller affect the manager.
    /// </summary>
    public Dictionary<string, CollisionInfo> GetCollisionInfoList()
    {
        return m_CollisionInfoList;
    }

    /// <summary>
    /// Destroys every hit box, without OnRemoveCollision, when the manager goes away.
    /// </summary>
    void OnDestroy()
    {
        RemoveAll();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Runs after every Update, so a state read during Update is the one set by the previous
    /// frame's LateUpdate.
    /// </summary>
    void LateUpdate()
    {
        // With no entries, nothing is reset or tested.
        if (m_CollisionInfoList.Count == 0)
        {
            return;
        }

        // Resetting collision information
        foreach (CollisionInfo info in m_CollisionInfoList.Values)
        {
            info.state = TouchScreen.TouchState.None;
        }

        // From here, thing to be deleted 
        string removeKey = null;

        // While details display, hit detection or are off, do the hit detection
        TouchScreen.TouchState touchState = TouchScreen.Instance.GetTouchState(0);
        // Without a touch, every state stays None and no empty entries are removed.
        if (touchState != TouchScreen.TouchState.None)
        {
            Vector2 touchPos = TouchScreen.Instance.GetTouchPos(0);
            bool bCollisionDetail = false;
            foreach (CollisionInfo info in m_CollisionInfoList.Values)
            {
                if (info.primitive != null)
                {
                    bool is_hit = false;

                    float localx = info.primitive.transform.localPosition.x;
                    float localy = info.primitive.transform.localPosition.y;
                    // The test uses the box's world position and compares it directly with
                    // touchPos, so the touch position must be in the same space as these world
                    // coordinates.
                    float gpx = info.primitive.transform.position.x;
                    float gpy = info.primitive.transform.position.y;

                    if (info.type == CollisionType.Rectangle)
                    {
                        // Half extents come from size, not the transform scale, so a scaled root
                        // does not change the hit area. With size (100,50) centred at (0,0), a
                        // touch at (40,20) hits because 40 ≤ 50 and 20 ≤ 25; the edges count as
                        // inside.
                        float width = info.size.x / 2f;
                        float height = info.size.y / 2f;
                        if (((gpx - width <= touchPos.x) &&
                            (touchPos.x <= gpx + width)) &&
                            ((gpy - height <= touchPos.y) &&
                            (touchPos.y <= gpy + height)))
                        {
                            is_hit = true;
                        }
                    }
                    else if (info.type == CollisionType.Circle)
                    {
                        // size.x is the diameter. With radius 30 (size 60), a touch offset by 18
                        // and 24 gives 324 + 576 = 900 = 30², exactly on the edge, so it hits.
                        float rad = info.size.x / 2f;
                        if (Math.Pow(gpx - touchPos.x, 2) + Math.Pow(gpy - touchPos.y, 2) <= Math.Pow(rad, 2))
                        {
                            is_hit = true;
                        }
                    }

                    if (bCollisionDetail == true && info.name != "CircleMenu_col")
                    {
                        is_hit = false;
                    }

                    if (is_hit == true)
                    {
                        info.state = TouchScreen.Instance.GetTouchState(0);
                    }
                }
                else
                {
                    Debug.Log("delete_info:" + info.name);
                    // Only one key is held, so at most one empty entry is removed per frame. It is
                    // removed after the loop because the dictionary cannot change while it is
                    // being enumerated.
                    removeKey = info.name;
                }
            }

            if (removeKey != null)
            {
                Remove(removeKey);
            }
        }
    }

    // 四角形判定を登録する
    public int CreateCollisionRect(GameObject root, string name, Vector2 trans, Vector2 size)
    {
        return CreateCollision(root, name, CollisionType.Rectangle, trans, size);
    }
    // 四角形判定を登録する
    public int CreateCollisionRect(string name, Vector2 trans, Vector2 size)
    {
        return CreateCollisionRect(null, name, trans, size);
    }

    // 円形判定を登録する
    public int CreateCollisionCircle(GameObject root, string name, Vector2 trans, float radius)
    {
        // Stored as a diameter, which matches both the hit test and the primitive's scale.
        float temp = radius * 2f;
        return CreateCollision(root, name, CollisionType.Circle, trans, new Vector2(temp, temp));
    }
    // 円形判定を登録する
    public int CreateCollisionCircle(string name, Vector2 trans, float radius)
    {
        return CreateCollisionCircle(null, name, trans, radius);
    }

    // 判定を登録する
    public int CreateCollision(string name, CollisionType type, Vector2 trans, Vector2 size)
    {
        return CreateCollision(null, name, type, trans, size);
    }

    // 判定を登録する
    public int CreateCollision(GameObject root, string name, CollisionType type, Vector2 trans, Vector2 size)
    {
        // An existing name is replaced. If it is kept under the same root, it is removed quietly;
        // otherwise the old parent is sent OnRemoveCollision first.
        if (m_CollisionInfoList.ContainsKey(name))
        {
            if (ReCreateCollision(root, name) == false)
            {
                RemoveSendMessage(name);
            }
            else
            {
                Remove(name);
            }
        }

        // Returns the entry count before the add. When one of 3 existing names is re-created it
        // returns 2, because that entry was removed first.
        int ret = m_CollisionInfoList.Count;

        CollisionInfo info = new CollisionInfo(root, name, type, trans, size);

        m_CollisionInfoList.Add(name, info);

        return ret;
    }

    // 判定を削除する
    public bool Remove(string name)
    {
        // An unknown name returns false. Otherwise the box is destroyed without a message, and the
        // result of removing the entry is returned.
        if (m_CollisionInfoList.ContainsKey(name) == false)
        {
            return false;
        }
        // http://msdn.microsoft.com/ja-jp/library/8fb19493.aspx
        if (m_CollisionInfoList.TryGetValue(name, out var tvalue))
        {
            tvalue.DestroyHitBox();
            return m_CollisionInfoList.Remove(name);
        }
        return false;
    }

    // 判定を作り直し必要か
    // root：判定を作り直したいrootの判定
    private bool ReCreateCollision(GameObject root, string name)
    {
        // True when the existing box's parent is root, or when neither has one. False for an
        // unknown name or an entry without a primitive, which CreateCollision then removes with
        // RemoveSendMessage.
        if (m_CollisionInfoList.ContainsKey(name) == false)
        {
            return false;
        }
        if (m_CollisionInfoList.TryGetValue(name, out var tvalueN) && tvalueN.primitive != null)
        {
            if (tvalueN.primitive.transform.parent == null)
            {
                return (root == null);
            }
            if (root == tvalueN.primitive.transform.parent.gameObject)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    // 判定を削除する
    public bool RemoveSendMessage(string name)
    {
        // Like Remove, but the old box's parent is sent OnRemoveCollision before the box is
        // destroyed.
        if (m_CollisionInfoList.ContainsKey(name) == false)
        {
            return false;
        }
        // http://msdn.microsoft.com/ja-jp/library/8fb19493.aspx
        if (m_CollisionInfoList.TryGetValue(name, out var tvalueS))
        {
            tvalueS.DestroyHitBoxSendMessage();
            return m_CollisionInfoList.Remove(name);
        }
        return false;
    }
    // 全ての判定を削除する
    public void RemoveAll()
    {
        // Destroys the boxes silently, without OnRemoveCollision.
        foreach (CollisionInfo info in m_CollisionInfoList.Values)
        {
            info.DestroyHitBox();
        }
        m_CollisionInfoList.Clear();
    }

    // 判定を移動させる
    public void UpdateTranslate(string name, Vector2 trans)
    {
        // Adds the offset to trans and moves the box by the same amount; Transform.Translate
        // defaults to the box's own local axes. Unknown names are ignored.
        if (m_CollisionInfoList.TryGetValue(name, out var info) == true)
        {
            info.trans.x += trans.x;
            info.trans.y += trans.y;
            if (info.primitive != null)
            {
                info.primitive.transform.Translate(new Vector3(trans.x, trans.y, 0));
            }
        }
    }

    // 判定をセットする
    public void SetPosition(string name, Vector2 pos)
    {
        // Sets the box's position relative to its root and keeps its z.
        if (m_CollisionInfoList.TryGetValue(name, out var info) == true)
        {
            info.trans.x = pos.x;
            info.trans.y = pos.y;
            if (info.primitive != null)
            {
                info.primitive.transform.localPosition = new Vector3(pos.x, pos.y, info.primitive.transform.localPosition.z);
            }
        }
    }

    public void SetGlobalPosition(string name, Vector2 pos)
    {
        // Sets the world position and keeps its z. trans then holds world coordinates, whereas
        // SetPosition stores root-local ones.
        if (m_CollisionInfoList.TryGetValue(name, out var info) == true)
        {
            info.trans.x = pos.x;
            info.trans.y = pos.y;
            if (info.primitive != null)
            {
                info.primitive.transform.position = new Vector3(pos.x, pos.y, info.primitive.transform.position.z);
            }
        }
    }

    public Vector2 GetPosition(string name)
    {
        // Returns the world position, or (0,0) for an unknown name or a missing box, which cannot
        // be told apart from a box at the origin.
        Vector2 ret = new Vector2(0, 0);

        if (m_CollisionInfoList.TryGetValue(name, out var info) == true && info.primitive != null)
        {
            ret = new Vector2(info.primitive.transform.position.x, info.primitive.transform.position.y);
        }
        return ret;
    }

    // 判定の大きさをセットする
    public void SetSize(string name, Vector2 size)
    {
        // Changes both the hit-test size and the box's scale. For a Circle, pass the diameter, not
        // the radius.
        if (m_CollisionInfoList.TryGetValue(name, out var info) == true)
        {
            info.size.x = size.x;
            info.size.y = size.y;
            if (info.primitive != null)
            {
                info.primitive.transform.localScale = new Vector3(size.x, size.y, 1f);
            }
        }
    }
    // 判定の大きさを取得する
    public Vector2 GetSize(string name)
    {
        // Returns a copy of the stored size, or (0,0) for an unknown name.
        if (m_CollisionInfoList.TryGetValue(name, out var info) == true)
        {
            return new Vector2(info.size.x, info.size.y);
        }
        return new Vector2(0, 0);
    }

    // 判定のステータスを取得する
    public TouchScreen.TouchState GetCollisionState(string name)
    {
        // Returns the state set by the most recent LateUpdate, or None for an unknown name.
        if (m_CollisionInfoList.TryGetValue(name, out var info) == true)
        {
            return info.state;
        }
        return TouchScreen.TouchState.None;
    }

    // 判定情報を取得する
    public CollisionInfo GetCollisionInfo(string name)
    {
        // TryGetValue sets info to null when the name is absent, so the method returns null in
        // that case.
        if (m_CollisionInfoList.TryGetValue(name, out var info) == true)
        {
        }
        return info;
    }

    public bool IsExistCollision(string name)
    {
        if (m_CollisionInfoList.ContainsKey(name) == true)
        {
            return true;
        }
        return false;
    }
}
