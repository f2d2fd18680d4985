/*
 * Lets a held Shift turn one fuel or ore press on a Smelter into repeated adds, up to a configured
 * cap. Awake binds the settings and applies the Harmony prefixes on Smelter.OnAddFuel and
 * Smelter.OnAddOre. Each prefix reads FillActive, then calls the game method repeatedly through a
 * delegate until it refuses or the cap is reached. If nothing was added, the game method runs as
 * usual for that press.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace QuickFill
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class QuickFillPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Used both as the BepInEx plugin id and as the Harmony id in Awake.
        /// </summary>
        public const string PluginGuid = "SYVALIX.QuickFill";
        public const string PluginName = "QuickFill";
        public const string PluginVersion = "1.1.0";

        /// <summary>
        /// Static so the static prefixes and FillActive can read them; they are null until Awake
        /// has bound them.
        /// </summary>
        private static ConfigEntry<bool> _enabled;
        private static ConfigEntry<int> _maxPerPress;
        private static ConfigEntry<bool> _rightShiftToo;

        /// <summary>Is Shift held right now / Зажат ли Shift прямо сейчас.</summary>
        public static bool FillActive
        {
            get
            {
                // Left Shift counts whenever Enabled is on; right Shift counts only when
                // RightShiftToo is also on.
                return _enabled.Value && (Input.GetKey(KeyCode.LeftShift) ||
                    (_rightShiftToo.Value && Input.GetKey(KeyCode.RightShift)));
            }
        }

        private void Awake()
        {
            // Binding comes before patching, so a prefix never reads an unbound entry.
            _enabled = Config.Bind("General", "Enabled", true,
                "Master switch / Главный выключатель");
            _maxPerPress = Config.Bind("General", "MaxPerPress", 100,
                "Safety cap: max items per one press / Защитный лимит предметов за одно нажатие");
            _rightShiftToo = Config.Bind("General", "RightShiftToo", true,
                "React to right Shift too / Реагировать и на правый Shift");

            // Patches every HarmonyPatch class in this assembly, which here are the two nested
            // prefix classes.
            Harmony.CreateAndPatchAll(typeof(QuickFillPlugin).Assembly, PluginGuid);
            ZLog.Log($"[QuickFill] v{PluginVersion} loaded: hold Shift + E on a smelter/kiln/mill = fill to max");
        }

        /// <summary>Find the first inventory item this smelter can process / Найти первый предмет в инвентаре, который принимает печь.</summary>
        private static ItemDrop.ItemData FindCookable(Smelter smelter, Inventory inventory)
        {
            // Checks conversions in list order and returns the first inventory stack whose name
            // matches a source item; entries with a null source are skipped, and an empty list or
            // no match gives null.
            List<Smelter.ItemConversion> conversions = smelter.m_conversion;
            for (int i = 0; i < conversions.Count; i++)
            {
                ItemDrop from = conversions[i].m_from;
                if (from == null) continue;
                ItemDrop.ItemData found = inventory.GetItem(from.m_itemData.m_shared.m_name);
                if (found != null) return found;
            }
            return null;
        }

        [HarmonyPatch(typeof(Smelter), nameof(Smelter.OnAddFuel))]
        private static class FillFuelPatch
        {
            /// <summary>
            /// The delegate calls the patched OnAddFuel, so each call re-enters Prefix; _filling
            /// makes that inner Prefix return true and the game method run once.
            /// </summary>
            private static readonly Func<Smelter, Switch, Humanoid, ItemDrop.ItemData, bool> Original =
                AccessTools.MethodDelegate<Func<Smelter, Switch, Humanoid, ItemDrop.ItemData, bool>>(
                    AccessTools.Method(typeof(Smelter), nameof(Smelter.OnAddFuel)));

            private static bool _filling;

            [HarmonyPrefix]
            private static bool Prefix(Smelter __instance, Switch sw, Humanoid user, ItemDrop.ItemData item, ref bool __result)
            {
                // The delegate's own calls and presses without Shift take the normal path.
                if (_filling || !FillActive) return true;
                if (__instance.m_fuelItem == null) return true; // no fuel item: keep the original behaviour / Нет топлива — обычное поведение.

                _filling = true;
                try
                {
                    int cap = _maxPerPress.Value;
                    int added = 0;
                    // Stops at the cap or at the first refusal: with cap 100 and room for 20 fuel,
                    // added ends at 20.
                    while (added < cap && Original(__instance, sw, user, item))
                    {
                        added++;
                    }
                    if (added > 0)
                    {
                        ZLog.Log($"[QuickFill] Fuel: added {added} per one press");
                        // Returning false skips the game method for this press, and __result
                        // reports success to the caller.
                        __result = true;
                        return false;
                    }
                    return true;
                }
                finally
                {
                    // Runs even if a call throws, so later presses are not stuck on the normal
                    // path.
                    _filling = false;
                }
            }
        }

        [HarmonyPatch(typeof(Smelter), nameof(Smelter.OnAddOre))]
        private static class FillOrePatch
        {
            private static readonly Func<Smelter, Switch, Humanoid, ItemDrop.ItemData, bool> Original =
                AccessTools.MethodDelegate<Func<Smelter, Switch, Humanoid, ItemDrop.ItemData, bool>>(
                    AccessTools.Method(typeof(Smelter), nameof(Smelter.OnAddOre)));

            private static bool _filling;

            [HarmonyPrefix]
            private static bool Prefix(Smelter __instance, Switch sw, Humanoid user, ItemDrop.ItemData item, ref bool __result)
            {
                if (_filling || !FillActive) return true;

                _filling = true;
                try
                {
                    int cap = _maxPerPress.Value;
                    int added = 0;
                    // The loop reads stacks from the user's inventory by name on each pass.
                    Inventory inv = user.GetInventory();
                    // Keep using the given item while it lasts; without a given item pick any cookable one / Пока есть — тот же предмет; если предмет не задан — любой подходящий.
                    ItemDrop.ItemData candidate = item;
                    while (added < cap)
                    {
                        if (candidate != null)
                        {
                            // Looks the stack up again by name, because an add can use up the
                            // stack held in candidate; null means none of that item is left.
                            candidate = inv.GetItem(candidate.m_shared.m_name);
                        }
                        if (candidate == null)
                        {
                            if (item != null) break; // the same one ran out — done / На том же предмете закончилось — всё.
                            // With no item given, another kind may be picked once the current one
                            // runs out.
                            candidate = FindCookable(__instance, inv);
                            if (candidate == null) break;
                        }

                        // A refusal ends the loop even if more items are left, for example when
                        // the smelter is full.
                        if (!Original(__instance, sw, user, candidate))
                        {
                            break; // not accepted any more / Предмет больше не принимается.
                        }
                        added++;
                    }

                    // With added still 0, returning true lets the game's OnAddOre handle the
                    // press.
                    if (added > 0)
                    {
                        ZLog.Log($"[QuickFill] Ore: added {added} per one press");
                        __result = true;
                        return false;
                    }
                    return true;
                }
                finally
                {
                    _filling = false;
                }
            }
        }
    }
}
