/*
 * Adds ArgonSettings to this object when no instance exists, then removes this component.
 */
using UnityEngine;

public class ArgonSettingsSeeder : MonoBehaviour
{
    void Awake()
    {
        if (ArgonSettings.instance == null)
        {
            gameObject.AddComponent<ArgonSettings>();
        }
        Destroy(this);
    }
}
