/*
 * Shows the local player's amount of one collectable type through an AnimatedNumerals on the same
 * object. It snaps to the amount on start or enable, then animates toward changes every frame.
 */
using UnityEngine;

public class CollectableAmountText : MonoBehaviour
{
    public Collectables type;
    AnimatedNumerals numerals;

    void Start()
    {
        numerals = GetComponent<AnimatedNumerals>();
        numerals.SetValue( LocalPlayerRegistry.instance.inventory.GetResourceAmount(type));
    }

    void OnEnable()
    {
        // Have Local Player / Inventory Yet?

        if (LocalPlayerRegistry.instance == null) return;
        if (LocalPlayerRegistry.instance.inventory == null) return;

        numerals = GetComponent<AnimatedNumerals>();
        numerals.SetValue(LocalPlayerRegistry.instance.inventory.GetResourceAmount(type));
    }

    void Update()
    {
        numerals.UpdateValue(LocalPlayerRegistry.instance.inventory.GetResourceAmount(type));
    }
}
