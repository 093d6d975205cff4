/*
 * At start, walks this object's hierarchy and groups the mesh filters of every MeshRenderer by
 * material name. For each name shared by two or more meshes, it builds one new object holding
 * those meshes merged in world space and hides the original renderers. Groups with a single mesh
 * are left as they are. The dictionary is created in Awake and filled once by ScanMaterials, which
 * Start calls before combining.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombinerByMaterial : MonoBehaviour {

    private Dictionary <string, List<MeshFilter> > dictionary;

    void Awake()
    {
        dictionary = new Dictionary<string, List<MeshFilter>>();
    }

    void ScanMaterials(Transform tr)
    {
        Debug.Log("ScanMaterials " + tr.gameObject.name);

        int numChildren = tr.childCount;
        for (int i = 0; i < numChildren; i++)
        {
            ScanMaterials(tr.GetChild(i));
        }

        MeshRenderer mr = tr.gameObject.GetComponent<MeshRenderer>();

        if (mr != null)
        {
            for (int i = 0; i < mr.materials.Length; i++)
            {
                Material mat = mr.materials[i];
                if (mat != null)
                {
                    List<MeshFilter> list;

                    if (dictionary.TryGetValue(mat.name, out list))
                    {
                        // A renderer with several materials adds its mesh filter to several
                        // groups, once for each material slot.
                        dictionary[mat.name].Add(mr.gameObject.GetComponent<MeshFilter>());
                    }
                    else
                    {
                        list = new List<MeshFilter>();
                        list.Add(mr.gameObject.GetComponent<MeshFilter>());
                        dictionary.Add(mat.name, list);
                    }
                }
            }
        }
    }

	void Start () {

        ScanMaterials(this.transform);

        foreach (KeyValuePair<string, List<MeshFilter>> pair in dictionary)
        {
            if (pair.Value.Count > 1)
            {
                GameObject go = new GameObject();
                go.name = pair.Key + "_combined";

                MeshFilter mf = go.AddComponent<MeshFilter>();
                MeshRenderer mr = go.AddComponent<MeshRenderer>();

                CombineInstance[] combine = new CombineInstance[pair.Value.Count];
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    combine[i].mesh = pair.Value[i].sharedMesh;
                    // Using localToWorldMatrix bakes each mesh's world placement into the merged
                    // vertices, so the new object, which has no parent and sits at the origin,
                    // draws the meshes in place.
                    combine[i].transform = pair.Value[i].transform.localToWorldMatrix;

                    // Only the renderers are disabled; the original objects stay active.
                    pair.Value[i].gameObject.GetComponent<MeshRenderer>().enabled = false;
                }

                mf.mesh = new Mesh();
                mf.mesh.CombineMeshes(combine);

                go.transform.gameObject.SetActive(true);
                // The merged mesh has one submesh, drawn with the group's material taken from the
                // first mesh.
                mr.material = System.Array.Find(pair.Value[0].gameObject.GetComponent<MeshRenderer>().materials, m => m != null && m.name == pair.Key);
                mr.castShadows = true;
                mr.receiveShadows = true;
            }
        }
	}
}
