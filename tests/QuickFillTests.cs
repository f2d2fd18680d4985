/*
 * Tests a plugin that is loaded once by the shared Host fixture, and expect that one Shift press
 * on a smelter switch fills as much as fits, up to MaxPerPress. Each test builds a fresh user and
 * a smelter taking two ores and coal, holds left Shift, and presses switches through the smelter's
 * own methods. The tests then check queue, fuel and inventory counts and the log text the plugin
 * writes to Console. Input.HeldKeys and the config entries belong to the whole run, so Dispose
 * puts them back for the next test.
 */
using System;
using System.IO;
using System.Reflection;
using QuickFill;
using UnityEngine;
using Xunit;

// Loads the plugin once for the whole run, as the host does: Harmony patches are process-wide.
public class Host
{
    public readonly QuickFillPlugin Plugin = new QuickFillPlugin();
    public readonly StringWriter Log = new StringWriter();
    public readonly string LoadLog;

    public Host()
    {
        // The writer is swapped in before Awake so the load line is caught; LoadLog keeps it
        // because each test clears the shared writer.
        Console.SetOut(Log);
        typeof(QuickFillPlugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Plugin, null);
        LoadLog = Log.ToString();
    }
}

public class QuickFillTests : IClassFixture<Host>, IDisposable
{
    private readonly Host _host;
    private readonly Humanoid _user = new Humanoid();
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets an empty smelter with room for
    /// 10 ore and 20 fuel.
    /// </summary>
    private readonly Smelter _smelter = new Smelter { m_maxOre = 10, m_maxFuel = 20, m_fuelItem = Drop("Coal") };

    public QuickFillTests(Host host)
    {
        _host = host;
        // Clears the output of earlier tests so log assertions see only this test's presses.
        _host.Log.GetStringBuilder().Clear();
        _smelter.m_conversion.Add(new Smelter.ItemConversion { m_from = Drop("Copper ore") });
        _smelter.m_conversion.Add(new Smelter.ItemConversion { m_from = Drop("Tin ore") });
        Input.HeldKeys.Add(KeyCode.LeftShift);
    }

    public void Dispose()
    {
        Input.HeldKeys.Clear();
        // These are the values the other tests rely on; a test that changes a setting would
        // otherwise leak it to the next one.
        Setting("Enabled", true);
        Setting("RightShiftToo", true);
        Setting("MaxPerPress", 100);
    }

    private static ItemDrop Drop(string name)
    {
        return new ItemDrop { m_itemData = { m_shared = { m_name = name } } };
    }

    private void Give(string name, int count)
    {
        _user.GetInventory().m_inventory.Add(new ItemDrop.ItemData { m_shared = { m_name = name }, m_stack = count });
    }

    private int Count(string name)
    {
        return _user.GetInventory().GetItem(name)?.m_stack ?? 0;
    }

    private void Setting<T>(string key, T value)
    {
        // Bind returns the entry already bound for that section and key, so default(T) matters
        // only for a key never bound, and setting Value changes what the plugin reads.
        _host.Plugin.Config.Bind("General", key, default(T), "").Value = value;
    }

    private void PressFuel(bool accepted, int fuelAfter)
    {
        // A null item is what a plain press passes.
        Assert.Equal(accepted, _smelter.OnAddFuel(new Switch(), _user, null));
        Assert.Equal(fuelAfter, _smelter.m_fuel);
    }

    [Fact]
    public void Load_logs_the_loaded_line()
    {
        Assert.Contains("[QuickFill] v1.1.0 loaded", _host.LoadLog);
    }

    [Fact]
    public void Fuel_fill_adds_until_the_smelter_is_full_and_logs_how_many()
    {
        Give("Coal", 50);
        // With 50 coal and room for 20, one press fills to 20 and leaves 30.
        PressFuel(true, 20);
        Assert.Equal(30, Count("Coal"));
        Assert.Contains("[QuickFill] Fuel: added 20 per one press", _host.Log.ToString());
    }

    [Fact]
    public void Ore_fill_without_an_item_goes_through_every_kind_the_smelter_takes()
    {
        Give("Copper ore", 3);
        Give("Tin ore", 4);
        // 3 copper plus 4 tin gives 7, which fits under the limit of 10.
        Assert.True(_smelter.OnAddOre(new Switch(), _user, null));
        Assert.Equal(7, _smelter.m_queuedOre.Count);
        Assert.Contains("[QuickFill] Ore: added 7 per one press", _host.Log.ToString());
    }

    [Fact]
    public void Ore_fill_with_an_item_given_uses_only_that_kind()
    {
        Give("Copper ore", 3);
        Give("Tin ore", 4);
        Assert.True(_smelter.OnAddOre(new Switch(), _user, _user.GetInventory().GetItem("Tin ore")));
        Assert.Equal(new[] { "Tin ore", "Tin ore", "Tin ore", "Tin ore" }, _smelter.m_queuedOre);
        Assert.Equal(3, Count("Copper ore"));
    }

    [Fact]
    public void Settings_are_read_on_every_press()
    {
        Give("Coal", 50);
        Give("Copper ore", 3);
        Setting("MaxPerPress", 2);
        // MaxPerPress 2 caps the fill at 2 units.
        PressFuel(true, 2);
        Assert.True(_smelter.OnAddOre(new Switch(), _user, null));
        Assert.Equal(2, _smelter.m_queuedOre.Count);
        Setting("Enabled", false);
        // When the plugin is disabled, the game adds one unit, so 2 becomes 3.
        PressFuel(true, 3);
        Setting("Enabled", true);
        Input.HeldKeys.Clear();
        Input.HeldKeys.Add(KeyCode.RightShift);
        // Right Shift alone still counts while RightShiftToo is on, so 2 more units give 5.
        PressFuel(true, 5);
        Setting("RightShiftToo", false);
        // Once RightShiftToo is off, the press falls back to one unit: 6.
        PressFuel(true, 6);
        Input.HeldKeys.Add(KeyCode.LeftShift);
        Setting("MaxPerPress", 0);
        // MaxPerPress 0 with left Shift held also gives the game's single unit: 7.
        PressFuel(true, 7);
    }

    [Fact]
    public void Without_Shift_or_with_nothing_added_the_game_handles_the_press()
    {
        Give("Coal", 50);
        Give("Copper ore", 3);
        Input.HeldKeys.Clear();
        Assert.True(_smelter.OnAddOre(new Switch(), _user, null));
        Assert.Single(_smelter.m_queuedOre);
        Input.HeldKeys.Add(KeyCode.LeftShift);
        _smelter.m_maxOre = 1;
        // The one queued ore already fills m_maxOre 1, so the press is refused.
        Assert.False(_smelter.OnAddOre(new Switch(), _user, null));
        _smelter.m_fuel = _smelter.m_maxFuel;
        PressFuel(false, 20);
        _smelter.m_fuelItem = null;
        _smelter.m_fuel = 0;
        // With no fuel item, the fuel name is null and no held item matches, so the press is
        // refused.
        PressFuel(false, 0);
        Assert.Equal(50, Count("Coal"));
        // Refused and plain presses write no plugin log line, and no coal was taken.
        Assert.DoesNotContain("[QuickFill]", _host.Log.ToString());
    }
}
