/*
 * Tests OctetManager's reading and writing of item records against a temporary addon database
 * file, along with the addon editing helpers on ITEMDATA. Each test gets a fresh file, written in
 * the constructor and deleted in Dispose. Each line of the file holds an id, two numeric fields
 * and a description, separated by semicolons. Round trips go through GenerateOctet or
 * GenerateOctetS and back through ReadOctet, so the written and the read layouts are checked
 * together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObdeRen;
using Xunit;

public class OctetTests : IDisposable
{
    private readonly string path = Path.GetTempFileName();
    private readonly OctetManager manager;

    public OctetTests()
    {
        File.WriteAllLines(this.path, new[] { "1000;2;1;Ability bonus", "1001;1;2;Critical rate", "1002;1;3;Attack speed", "1003;3;0;Plain three" });
        this.manager = new OctetManager(this.path);
    }

    public void Dispose()
    {
        File.Delete(this.path);
    }

    /// <summary>
    /// Builds an item of the given type with one addon, 1002 holding 250; EssenceSize is 44 for
    /// weapons and 60 otherwise.
    /// </summary>
    private static ITEMDATA Item(ITEMTYPE type)
    {
        var it = new ITEMDATA
        {
            type = type,
            req_level = 30,
            req_classmask = 0x3FF,
            req_vitality = 6,
            durability = 100,
            durability_max = 200,
            EssenceSize = (short)(type == ITEMTYPE.weapon ? 44 : 60),
            flags = 1,
            creator_len = 3,
            creator_bytes = new byte[] { 65, 66, 67 },
            lvl = 3,
            f_atc_max = 20,
            atc_speed_i = 10,
            atc_range = 2.5f,
            f_def = type == ITEMTYPE.armor ? 50 : 0,
            hp = 4,
            m_atc = 9,
            armor = 7,
            earth_def = 5,
            socket_count = 2,
            sockets_id = new[] { 11, 12 },
            addon_count = 1,
            addons = new List<ADDON>(),
        };
        var addon = new ADDON { id = 1002, num_params = 1, param1 = 250 };
        // MakeData packs the fields into addon_data, the form that ReadData takes back.
        addon.MakeData();
        it.addons.Add(addon);
        return it;
    }

    private ITEMDATA RoundTrip(ITEMDATA it)
    {
        return this.manager.ReadOctet(this.manager.GenerateOctet(it));
    }

    [Fact]
    public void AddonHead()
    {
        // The head for id 1 with one parameter puts the id in the low 13 bits and the count from
        // bit 13, which gives 0x2001, written little-endian.
        Assert.Equal("01200000", ADDON.GetAddonHeadOctet(1, 1));

        // 8191 is the largest 13-bit id; the round trip shows that both set flags come back and
        // unused_16th stays false.
        var addon = new ADDON { id = 8191, num_params = 3, mosaic_15th = true, engraved_17th = true };
        addon.MakeData();
        var back = new ADDON();
        back.ReadData(addon.addon_data);
        Assert.Equal((8191, 3, true, false, true), (back.id, back.num_params, back.mosaic_15th, back.unused_16th, back.engraved_17th));
    }

    [Fact]
    public void AddonDatabase()
    {
        var addon = this.RoundTrip(Item(ITEMTYPE.armor)).addons[0];
        Assert.Equal("Attack speed", addon.desc);
        Assert.Equal(ADDONTYPE.attack_speed, addon.type);
        // Without a database file, addons still parse but get no description.
        Assert.Null(new OctetManager().ReadOctet(this.manager.GenerateOctet(Item(ITEMTYPE.armor))).addons[0].desc);

        File.WriteAllLines(this.path, new[] { "5;1;0;One", "5;1;0;Two" });
        // A repeated id in the database is rejected when the manager loads it.
        Assert.Throws<ArgumentException>(() => new OctetManager(this.path));
    }

    [Theory]
    [InlineData(ITEMTYPE.weapon)]
    [InlineData(ITEMTYPE.armor)]
    [InlineData(ITEMTYPE.ornament)]
    public void ReadsEachTypeWithAuto(ITEMTYPE type)
    {
        var it = this.manager.ReadOctet(this.manager.GenerateOctetS(Item(type)));
        Assert.Equal(type, it.type);
        Assert.Equal((30, 0x3FF, 6), (it.req_level, it.req_classmask, it.req_vitality));
        Assert.Equal((100, 200, 1), (it.durability, it.durability_max, it.flags));
        Assert.Equal("ABC", System.Text.Encoding.ASCII.GetString(it.creator_bytes));
        Assert.Equal(new[] { 11, 12 }, it.sockets_id);
        Assert.Equal((1, 1002, 250), (it.addon_count, it.addons[0].id, it.addons[0].param1));
        switch (type)
        {
            case ITEMTYPE.weapon:
                // atc_speed_i 10 comes back as atc_pause 0.5, and the weapon layout carries no
                // earth_def.
                Assert.Equal((3, 20, 2.5f, 0.5f), (it.lvl, it.f_atc_max, it.atc_range, it.atc_pause));
                Assert.Equal(0, it.earth_def);
                break;
            case ITEMTYPE.armor:
                Assert.Equal((50, 7, 4, 5), (it.f_def, it.armor, it.hp, it.earth_def));
                break;
            case ITEMTYPE.ornament:
                Assert.Equal((9, 7, 5), (it.m_atc, it.armor, it.earth_def));
                break;
        }
    }

    [Fact]
    public void GeneratesTheSameBytesItRead()
    {
        var bytes = this.manager.GenerateOctet(Item(ITEMTYPE.armor));
        // The armor record takes 87 bytes and opens with req_level 30 and req_classmask 0x3FF,
        // each as two little-endian bytes.
        Assert.Equal(87, bytes.Length);
        var hex = BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        Assert.StartsWith("1e00ff03", hex);
        Assert.Equal(hex, this.manager.GenerateOctetS(this.manager.ReadOctet(hex)));
    }

    [Fact]
    public void EditsAddons()
    {
        var it = this.RoundTrip(Item(ITEMTYPE.armor));
        it.AddAddon(1000, 5, 6);
        it.AddAddon(1001, 17.569);
        it.AddAddon(1002, 15.1);
        it.AddAddon(1003, 7, 8, 9);
        it = this.RoundTrip(it);
        Assert.Equal(new[] { 1002, 1000, 1001, 1002, 1003 }, it.addons.Select(a => a.id));
        Assert.Equal(new[] { 1, 2, 1, 1, 1 }, it.addons.Select(a => a.num_params));
        // Values are scaled by addon type: 17.569 for 1001 rounds to 1757 (times 100), 15.1 for
        // 1002 becomes 302 (times 20), and 1000 keeps its raw 5 and 6.
        Assert.Equal(new[] { 250, 5, 1757, 302, 7 }, it.addons.Select(a => a.param1));
        Assert.Equal(6, it.addons[1].param2);

        it.RemoveAddonAt(0);
        it.RemoveByDesc("CRITICAL");
        it.ReplaceAddon(1002, 1003);
        it = this.RoundTrip(it);
        // Removing the first addon, then the one whose description contains CRITICAL in any case,
        // then turning 1002 into 1003 leaves 1000, 1003, 1003.
        Assert.Equal(new[] { 1000, 1003, 1003 }, it.addons.Select(a => a.id));
        Assert.Equal(new[] { 2, 3, 1 }, it.addons.Select(a => a.num_params));

        it.AddAddon(1002);
        it.AddAddon(1001);
        // Addons added without values get zero parameters.
        Assert.Equal(new[] { 0, 0 }, it.addons.Skip(3).Select(a => a.param1));

        var bare = new OctetManager().ReadOctet(this.manager.GenerateOctet(it));
        bare.RemoveByDesc("CRITICAL");
        // With no descriptions loaded, RemoveByDesc matches nothing.
        Assert.Equal(5, bare.addons.Count);
    }
}
