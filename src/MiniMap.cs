/*
 * Each frame, moves and rotates a player marker on the minimap to match the player's world
 * position and flat facing, and pulses its scale between 1 and 1.5. Start caches the terrain's
 * world extents, which WorldSpaceToMiniMap uses for scaling.
 */
using UnityEngine;

public class MiniMap : MonoBehaviour {
    public RectTransform playerIcon;
    public RectTransform miniMap;
    
    Vector3 mapWorldExtents;

    ArgonHUD hud;

    void Start() {
        hud = ArgonHUD.instance;
        mapWorldExtents = TerrainManager.instance.wsWorldExtents;
    }

	void Update () {
        Transform player = hud.player.gameObject.transform;
        playerIcon.anchoredPosition = WorldSpaceToMiniMap(player.position);


        Vector3 playerFacing = player.forward;
        playerFacing.y = 0;
        playerFacing.Normalize();

        float angle = Vector3.Angle(Vector3.right, playerFacing);
        int sign = (Vector3.Cross(Vector3.right, playerFacing).y < 0) ? 1 : -1;
        playerIcon.rotation = Quaternion.AngleAxis(angle * sign, Vector3.forward);

        float sineEnlarge = Mathf.Abs(Mathf.Sin(Time.unscaledTime * 10)) * 0.5f + 1;

        playerIcon.localScale = new Vector3(sineEnlarge, sineEnlarge, 1);
    }

    Vector2 WorldSpaceToMiniMap(Vector3 position) {
        float normalX = position.x / mapWorldExtents.x;
        normalX *= miniMap.rect.width;

        float normalZ = position.z / mapWorldExtents.z;
        normalZ *= miniMap.rect.height;
        
        // The axes are swapped: world z maps to -x on the map and world x maps to y.
        return new Vector2(-normalZ, normalX);
    }
}
