/*
 * Creates NumberOfNPC objects at the origin in Start, each showing a yellow "@" at size 96.
 * SpawnType 0 uses TextMeshPro components, and any other value uses TextMesh components with
 * TheFont.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {
        public int SpawnType;
        public int NumberOfNPC = 12;
        public Font TheFont;

        void Awake()
        {

        }

        void Start()
        {
            for (int i = 0; i < NumberOfNPC; i++)
            {
                // The branch is chosen per object, but SpawnType does not change during the loop,
                // so every object gets the same kind of text.
                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMeshPro text = go.AddComponent<TextMeshPro>();
                    text.alignment = TextAlignmentOptions.Center;
                    text.fontSize = 96;
                    text.text = "@";
                    text.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMesh text = go.AddComponent<TextMesh>();
                    // TextMesh draws through its renderer, so the renderer gets TheFont's
                    // material; this branch needs TheFont assigned.
                    text.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    text.font = TheFont;
                    text.anchor = TextAnchor.MiddleCenter;
                    text.fontSize = 96;
                    text.color = new Color32(255, 255, 0, 255);

                    text.text = "@";
                }
            }
        }
    }
}
