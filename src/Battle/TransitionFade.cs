/*
 * Builds a hidden screen-sized overlay that fades over the scene: Create adds the component to a
 * new object, and Awake adds a mesh, a renderer and a material with the TransitionFade shader,
 * then scales to the screen. Callers then show it with SetVisible and drive the fade through the
 * shader's _Param and _MaskTex values.
 */
using UnityEngine;

namespace Battle
{
    public class TransitionFade : MonoBehaviour
    {
        private Transform m_CachedTransform;
        private MeshRenderer m_CachedMeshRenderer;

        public static TransitionFade Create(GameObject parent, string name = "TransitionFade")
        {
            // Awake runs inside AddComponent, so the overlay is already built and deactivated
            // before the parent and layer are set here.
            var obj = new GameObject(name).AddComponent<TransitionFade>();
            obj.gameObject.transform.parent = parent.transform;
            obj.gameObject.layer = parent.layer;
            return obj;
        }

        private void Awake()
        {
            string bundlePath = StringTable.Instance.GetBuiltInFilePath("other/plane1x1");
            gameObject.AddComponent<MeshFilter>().mesh = Resources.Load(bundlePath) as Mesh;
            var mtl = new Material(Shader.Find("ICE/TransitionFade"));
            mtl.SetTexture("_MainTex", null);
            mtl.SetTexture("_MaskTex", null);
            mtl.SetFloat("_Param", 1.0f);

            m_CachedTransform = transform;
            m_CachedMeshRenderer = gameObject.AddComponent<MeshRenderer>();
            m_CachedMeshRenderer.material = mtl;

            Singleton<Resolution>.instance.SetScreenWidthAndHeightFromEditorGameViewViaReflection();
            // X and y scale take the screen width and height read just above, so the loaded mesh
            // is stretched to that size.
            m_CachedTransform.localScale = new Vector3(Singleton<Resolution>.instance.ScreenWidth, Singleton<Resolution>.instance.ScreenHeight, 1.0f);

            // The overlay starts hidden until SetVisible(true) is called.
            gameObject.SetActive(false);
        }

        public void SetAlpha(float val)
        {
            // Awake sets _Param to 1.0; this overwrites it on this renderer's material.
            m_CachedMeshRenderer.material.SetFloat("_Param", val);
        }

        public void SetMaskTex(Texture tex)
        {
            m_CachedMeshRenderer.material.SetTexture("_MaskTex", tex);
        }

        public void SetVisible(bool flg)
        {
            gameObject.SetActive(flg);
        }

        public void SetLayer(int layer)
        {
            gameObject.layer = layer;
        }

        public void SetSortingLayer(string layer)
        {
            m_CachedMeshRenderer.sortingLayerName = layer;
        }

        public void SetSortingOrder(int order)
        {
            m_CachedMeshRenderer.sortingOrder = order;
        }
    }
}
