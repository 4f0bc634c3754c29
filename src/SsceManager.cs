/*
 * Caches one Ssce per path and uses a named cell from it to set a four-vertex mesh's UVs and its
 * object's scale. GetSsce creates and stores an Ssce the first time a path is requested, and both
 * SetUV overloads go through it, so each path is constructed only once.
 */
using System.Collections.Generic;
using UnityEngine;

public class SsceManager
{
    protected static SsceManager instance;

    private Dictionary<string, Ssce> m_SsceList = new Dictionary<string, Ssce>();

    private SsceManager() { }

    public static SsceManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SsceManager();
                if (instance == null)
                {
                    Debug.LogError("Instance Error");
                }
            }
            return instance;
        }
    }

    private void Load (string path)
    {
        if (m_SsceList.ContainsKey (path) == false)
        {
            m_SsceList.Add (path, new Ssce (path));
        }
    }

    public Ssce GetSsce (string path)
    {
        Load (path);
        return m_SsceList [path];
    }

    public Ssce SetUV (GameObject obj, string ssce_path, string cell)
    {
        // The MeshFilter.mesh property gives this object its own mesh instance, so the UV change
        // below does not alter a shared mesh asset.
        Mesh mesh = obj.GetComponent<MeshFilter> ().mesh;
        return SetUV (obj, mesh, ssce_path, cell);
    }

    public Ssce SetUV (GameObject obj, Mesh mesh, string ssce_path, string cell)
    {
        Ssce ssce = GetSsce (ssce_path);
        // Only indices 0 to 3 are written, so the mesh needs at least four vertices in the corner
        // order the comments below give.
        Vector2 [] uv = mesh.uv;

        Vector2 tex_size = ssce.GetTexSize ();
        Ssce.TexData tex_data = ssce.GetTexData (cell);
        float texX = tex_data.pos.x;
        // Converts the cell's y, counted downward from the top, into one counted upward from the
        // bottom. With texture height 256, pos.y 0 and size.y 64, texY is 192, so the V
        // coordinates span 0.75 to 1.0.
        float texY = tex_size.y - (tex_data.pos.y + tex_data.size.y);
        float texW = tex_data.size.x;
        float texH = tex_data.size.y;

        // top left 0
        uv [0].x = texX / tex_size.x;
        uv [0].y = texY / tex_size.y;
        // top right 1
        uv [1].x = (texX + texW) / tex_size.x;
        uv [1].y = texY / tex_size.y;
        // bottom left 2
        uv [2].x = texX / tex_size.x;
        uv [2].y = (texY + texH) / tex_size.y;
        // bottom right 3
        uv [3].x = (texX + texW) / tex_size.x;
        uv [3].y = (texY + texH) / tex_size.y;

        // mesh.uv returns a copy, so the edited array has to be assigned back before the change
        // shows.
        mesh.uv = uv;

        // Scale becomes the cell's pixel size, so a mesh one unit across ends up as many units
        // wide and high as the cell has pixels.
        obj.gameObject.transform.localScale = new Vector3 (texW, texH, 1);

        return ssce;
    }
}
