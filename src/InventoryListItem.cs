/*
 * Holds a reference to one inventory entry's UI element.
 */
using UnityEngine;

public class InventoryListItem
{
    public InventoryItemUI itemUI;

    public InventoryListItem()
    {
    }
}
