// Example host: does what the mod loader, the engine and the game do, on the stand-ins in stubs/.
// It loads QuickFill, then with left Shift held presses E once on each switch of one smelter.
// Arguments fill the player's inventory, each name=count.
using System;
using System.Reflection;
using QuickFill;
using UnityEngine;

QuickFillPlugin plugin = new QuickFillPlugin();
typeof(QuickFillPlugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin, null);

Humanoid player = new Humanoid();
foreach (string arg in args)
{
    string[] nameCount = arg.Split('=');
    player.GetInventory().m_inventory.Add(new ItemDrop.ItemData { m_shared = { m_name = nameCount[0] }, m_stack = int.Parse(nameCount[1]) });
}
Smelter smelter = new Smelter { m_maxOre = 10, m_maxFuel = 20, m_fuelItem = new ItemDrop { m_itemData = { m_shared = { m_name = "Coal" } } } };
foreach (string ore in new[] { "Copper ore", "Tin ore" })
{
    smelter.m_conversion.Add(new Smelter.ItemConversion { m_from = new ItemDrop { m_itemData = { m_shared = { m_name = ore } } } });
}

Input.HeldKeys.Add(KeyCode.LeftShift);
Console.WriteLine($"Ore switch: {smelter.OnAddOre(new Switch(), player, null)}");
Console.WriteLine($"Fuel switch: {smelter.OnAddFuel(new Switch(), player, null)}");
Console.WriteLine($"Smelter holds: {smelter.m_queuedOre.Count} ore, {smelter.m_fuel} fuel");
foreach (ItemDrop.ItemData item in player.GetInventory().m_inventory)
{
    Console.WriteLine($"Left: {item.m_shared.m_name}={item.m_stack}");
}
