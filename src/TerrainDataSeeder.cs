using UnityEngine;
using radium;

/// <summary>
/// This simple script is just to seed the terrain data if the drone
/// is run as main.  It exists so if someone accidentally does
/// this, the engine doesn't catch on fire and everyone dies.
/// </summary>
public class TerrainDataSeeder : MonoBehaviour {

    // Use this for initialization
    void Start() {
        // A world is created only when none exists yet; then this seeder removes itself.
        if (TerrainData.instance == null) {
            TerrainData td = this.gameObject.AddComponent<TerrainData>();
            td.Initialize();
            Destroy(this);
        }
    }
}
