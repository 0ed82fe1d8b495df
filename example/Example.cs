using System;
using System.Linq;
using ObdeRen;

/// <summary>
/// Reads an item record (hex) with an addon database file, prints it and generates it back.
/// </summary>
public static class Example
{
    public static void Main(string[] args)
    {
        var manager = new OctetManager(args[0]);
        var it = manager.ReadOctet(args[1]);

        Console.WriteLine($"type: {it.type}");
        Console.WriteLine($"level requirement: {it.req_level}");
        Console.WriteLine($"durability: {it.durability}/{it.durability_max}");
        Console.WriteLine($"sockets: {string.Join(", ", it.sockets_id)}");
        foreach (var addon in it.addons)
        {
            var values = new[] { addon.param1, addon.param2, addon.param3 }.Take(addon.num_params);
            Console.WriteLine($"addon {addon.id} ({string.Join(", ", values)}): {addon.desc}");
        }
        Console.WriteLine($"generated: {manager.GenerateOctetS(it)}");
    }
}
