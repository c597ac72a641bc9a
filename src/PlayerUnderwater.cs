using UnityEngine;


/// <summary>
/// Underwater hooks; references are set in the inspector but not yet used.
/// </summary>
public class PlayerUnderwater : MonoBehaviour
{

    public Transform camTransform;
    public Collider playerCollision;
    public FPSMovement fpsWalker;
    
    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }

    void EnterWater()
    {
    }
}
