/*
 * A two-ingredient recipe: amountA of a plus amountB of b yields amountOut of output. Each method
 * reads the local player's inventory on every call and returns empty text or false when there is
 * no inventory yet. Output capacity is checked before ingredients.
 */
using UnityEngine;

public class CraftingRecipe
{
    public int amountA;
    public int amountB;
    public Collectables a;
    public Collectables b;

    public int amountOut;
    public Collectables output;

    public CraftingRecipe(int inAmountA, Collectables inA, int inAmountB, Collectables inB, int inAmount, Collectables inOutput)
    {
        amountA = inAmountA;
        amountB = inAmountB;
        a = inA;
        b = inB;

        amountOut = inAmount;
        output = inOutput;
    }

    public string GetCraftMessage()
    {
        PlayerInventory inv = LocalPlayerRegistry.instance.inventory;

        // No Player Yet

        if (!inv) return string.Empty;

        // Completed Enough To Craft? Do Completion Message

        var haveOutputSpace = (inv.GetResourceAmount(output) + amountOut) <= inv.GetResourceMax(output);

        if (!haveOutputSpace)
        {
            return "You do not have space for " + amountOut + " more " + inv.GetLabel(output);
        }

        // Got All Collectables?

        int haveA = inv.GetResourceAmount(a);
        int haveB = inv.GetResourceAmount(b);

        bool aEnough = haveA >= amountA;
        bool bEnough = haveB >= amountB;

        // Name of the key or keys bound to the "Use" action, inserted into the craft prompt.
        string key = InputControl.instance.GetKeyNamesSeparated("Use");

        // Can Craft

        if (aEnough && bEnough)
        {
            return string.Concat("Press " + key + " to craft: x", amountOut, " " + inv.GetLabel(output));
        }

        // Not Enough

        string not = "Not enough materials! \n";

        // Each short ingredient gets its own line, such as "2 / 5" followed by its label;
        // ingredients that are sufficient are left out.
        if (!aEnough) not += "\n" + haveA + " / " + amountA + " " + inv.GetLabel(a);
        if (!bEnough) not += "\n" + haveB + " / " + amountB + " " + inv.GetLabel(b);

        return not;
    }

    public string GetOuputMessage()
    {
        PlayerInventory inv = LocalPlayerRegistry.instance.inventory;

        // No Player Yet

        if (!inv) return string.Empty;

        return "x" + amountOut + " " + inv.GetLabel(output);
    }

    public string GetCostMessage()
    {
        PlayerInventory inv = LocalPlayerRegistry.instance.inventory;

        // No Player Yet

        if (!inv) return string.Empty;

        return "x" + amountA + " " + inv.GetLabel(a) + " + x" + amountB + " " + inv.GetLabel(b);
    }

    public bool CanBeBuilt()
    {
        PlayerInventory inv = LocalPlayerRegistry.instance.inventory;

        // No Player Yet

        if (!inv) return false;

        // Checks the same three conditions as GetCraftMessage, so it is true exactly when that
        // method returns the "Press ... to craft" text.
        return inv.GetResourceAmount(a) >= amountA && inv.GetResourceAmount(b) >= amountB && (inv.GetResourceAmount(output) + amountOut <= inv.GetResourceMax(output));
    }
}
