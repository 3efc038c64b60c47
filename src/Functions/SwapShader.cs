/*
 * Walks every renderer under the object, including inactive ones, and re-resolves the shaders of
 * their shared materials. Because shared materials are edited, every object using those materials
 * is affected.
 */
using UnityEngine;

namespace CrystalCollector.Functions;

public static class SwapShader
{
    public static void Init(GameObject gameObject)
    {
        foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(includeInactive: true))
        {
            if (renderer != null)
            {
                foreach (Material material in renderer.sharedMaterials)
                {
                    if (material != null)
                    {
                        // Only the three listed shader names are swapped for what Shader.Find
                        // returns under that name; any other shader is left unchanged.
                        material.shader = material.shader.name switch
                        {
                            "Custom/Piece" => Shader.Find("Custom/Piece"),
                            "Custom/FlowOpaque" => Shader.Find("Custom/FlowOpaque"),
                            "Custom/StaticRock" => Shader.Find("Custom/StaticRock"),
                            _ => material.shader,
                        };
                    }
                }
            }
        }
    }
}
