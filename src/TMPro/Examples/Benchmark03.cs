/*
 * Stress test that spawns NumberOfNPC text objects on start, each showing a yellow @ at size 96.
 * SpawnType 0 builds TextMeshPro components. Any other value builds legacy TextMesh components
 * drawn with TheFont, which must then be assigned.
 */
using UnityEngine;


namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {
        public int SpawnType = 0; // 0 = Text Mesh Pro   1 = Text Mesh
        public int NumberOfNPC = 12;
        public Font TheFont;

        void Awake()
        {
        }


        // Use this for initialization
        void Start()
        {

            for (int i = 0; i < NumberOfNPC; i++)
            {
                if (SpawnType == 0) 
                {
    				// Add new TextMesh Pro Component
					GameObject go = new GameObject();
                    // Every object is placed at the origin, so all instances overlap on screen.
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMeshPro textMeshPro = go.AddComponent<TextMeshPro>();
                    textMeshPro.alignment = TextAlignmentOptions.Center;
                    textMeshPro.fontSize = 96;

                    textMeshPro.text = "@";

                    textMeshPro.color = new Color32(255, 255, 0, 255);
                }
                else  // Text Mesh
                {
                    // Add new Text Mesh Component  
					GameObject go = new GameObject();
					go.transform.position = new Vector3(0, 0, 0);

                    TextMesh textMesh = go.AddComponent<TextMesh>();
                    // Gives the renderer the font's material so the mesh draws its glyphs from
                    // TheFont's texture. This throws if TheFont is unset.
                    textMesh.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    textMesh.font = TheFont;

                    textMesh.anchor = TextAnchor.MiddleCenter;
                    textMesh.fontSize = 96;

                    textMesh.color = new Color32(255, 255, 0, 255);
                    textMesh.text = "@";
                }
            }
        }
    }
}
