// Plain stand-in for the game's own classes that QuickFill calls: items, an inventory, a player and a
// smelter whose switches add one unit a press.
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps items in an inventory found by name and lets a smelter's ore and fuel switches each move
/// one unit per call from the user's inventory, returning false when no matching item or no room
/// remains.
/// </summary>
public static class ZLog
{
    public static void Log(object o)
    {
        Console.WriteLine(o);
    }
}

public class Switch
{
}

public class ItemDrop
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_stack;

        public class SharedData
        {
            public string m_name;
        }
    }
}

public class Inventory
{
    public List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    public ItemDrop.ItemData GetItem(string name)
    {
        return m_inventory.Find(i => i.m_shared.m_name == name);
    }

    public void RemoveOneItem(ItemDrop.ItemData item)
    {
        if (--item.m_stack <= 0) m_inventory.Remove(item);
    }
}

public class Humanoid
{
    private readonly Inventory m_inventory = new Inventory();

    public Inventory GetInventory()
    {
        return m_inventory;
    }
}

public class Smelter
{
    public List<ItemConversion> m_conversion = new List<ItemConversion>();
    public ItemDrop m_fuelItem;
    public int m_maxOre;
    public int m_maxFuel;
    public List<string> m_queuedOre = new List<string>();
    public int m_fuel;

    public class ItemConversion
    {
        public ItemDrop m_from;
    }

    public bool OnAddOre(Switch sw, Humanoid user, ItemDrop.ItemData item)
    {
        Inventory inventory = user.GetInventory();
        // A plain press gives no item: the first one in the inventory that a conversion takes is used.
        if (item == null) item = inventory.m_inventory.Find(Takes);
        if (item == null || !Takes(item) || m_queuedOre.Count >= m_maxOre) return false;
        inventory.RemoveOneItem(item);
        m_queuedOre.Add(item.m_shared.m_name);
        return true;
    }

    public bool OnAddFuel(Switch sw, Humanoid user, ItemDrop.ItemData item)
    {
        Inventory inventory = user.GetInventory();
        string fuel = m_fuelItem?.m_itemData.m_shared.m_name;
        ItemDrop.ItemData held = inventory.GetItem(fuel);
        if (held == null || (item != null && item.m_shared.m_name != fuel) || m_fuel >= m_maxFuel) return false;
        inventory.RemoveOneItem(held);
        m_fuel++;
        return true;
    }

    private bool Takes(ItemDrop.ItemData item)
    {
        return m_conversion.Exists(c => c.m_from.m_itemData.m_shared.m_name == item.m_shared.m_name);
    }
}
