/*
 * Merges the mesh renderers under each configured block into static batches, one batch per shared
 * material. Start walks the blocks in order, keeps single-material renderers that have a mesh,
 * groups them by material and passes each group of two or more, with the block as root, to
 * Combine. Meshes that are not CPU-readable are gathered into a list, which is deduplicated at the
 * end.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class BlocksStaticBatching : MonoBehaviour
{
    public GameObject[] block;

    void Start()
    {
        List<Mesh> meshes = new List<Mesh>();

        for (int i = 0; i < block.Length; i++)
        {
            // Inactive children are included as well, so disabled objects are batched too.
            MeshRenderer[] renderers = block[i].GetComponentsInChildren<MeshRenderer>(true);
            var goodRenderers = renderers.Where(r => r.sharedMaterials.Length == 1).Where(r => { MeshFilter f = r.GetComponent<MeshFilter>(); return f && f.sharedMesh; });
            var materialGroups = goodRenderers.GroupBy(r => r.sharedMaterial);
            // A material used by only one renderer is left alone.
            var beingCombined = materialGroups.Where(g => g.Count() > 1);

            foreach (var materialGroup in beingCombined)
            {
                GameObject[] materialGroupObjects = materialGroup.Select(r => r.gameObject).ToArray();
                var unreadableMeshes =
                    materialGroupObjects
                    .Select(o => o.GetComponent<MeshFilter>())
                    .Where(f => f && !f.sharedMesh.isReadable)
                        .Select(f => f.sharedMesh).ToList();
                meshes.AddRange(unreadableMeshes);
                Combine(materialGroupObjects, block[i]);
            }


            var renderersCount = renderers.Count();
            var nonCombinedOneMatRenderers = renderersCount - goodRenderers.Count();
            int nonCombinedMultiMatRenderers = renderers.Where(r => r.sharedMaterials.Length != 1).Sum(r => r.sharedMaterials.Length);

            var nonCombinedMatGroups = materialGroups.Count() - beingCombined.Count();
        
        }

        meshes = meshes.Distinct().ToList();
    }

    public void Combine(GameObject[] gos, GameObject staticBatchRoot)
    {
        StaticBatchingUtility.Combine(gos, staticBatchRoot);

    }

    string GetTag()
    {
        return "[BlocksStaticBatching] ";
    }
}
