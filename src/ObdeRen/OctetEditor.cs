/*
 * Converts between a binary item record and the ITEMDATA struct: OctetManager.ReadOctet walks the
 * bytes in a fixed order (requirements, durability, creator, a block chosen by item type, element
 * defences for non-weapons, sockets, addons), and GenerateOctet writes the same fields back in the
 * same order. Each addon is a 4-byte bit-packed head, decoded by ADDON.ReadData with BitReader and
 * rebuilt by MakeData with BitWriter, followed by as many ints as its num_params says. Addon
 * definitions are read from a semicolon-separated text file into a dictionary that the manager
 * hands by reference to every ITEMDATA it reads, where AddAddon and ReplaceAddon draw from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ObdeRen
{
    /// <summary>
    /// With auto, ReadOctet works out weapon, armor or ornament from the data itself.
    /// </summary>
    public enum ITEMTYPE
    {
        auto,
        weapon,
        armor,
        ornament
    }

    /// <summary>
    /// The definition file's third column is cast straight to this enum, so 0 is normal, 1 ability,
    /// 2 floated, 3 attack_speed and 4 move_speed.
    /// </summary>
    public enum ADDONTYPE
    {
        normal,
        ability,
        floated,
        attack_speed,
        move_speed
    }

    /// <summary>
    /// Head layout in the 4 bytes: bits 0 to 12 hold id, bits 13 to 14 hold num_params, and bits
    /// 15, 16 and 17 hold one flag each; param1 to param3 follow the head in the record as separate
    /// ints.
    /// </summary>
    public struct ADDON
    {
        public int id; // 13 bits
        public int num_params; // 2 bits
        public int param1, param2, param3;
        public ADDONTYPE type;
        public string desc;

        public bool mosaic_15th; // 15 bit  
        public bool unused_16th; // 16 bit
        public bool engraved_17th; // 17 bit

        public byte[] addon_data;



        public void ReadData(byte[] data)
        {
            // The raw bytes are kept, so GenerateOctet writes this head back exactly as read,
            // including bits 18 to 31 that are not decoded here, until MakeData replaces it.
            this.addon_data = data;

            var br = new BitReader(data);
            this.id = br.ReadInt32(13);
            this.num_params = br.ReadInt32(2);
            this.mosaic_15th = br.ReadBool();
            this.unused_16th = br.ReadBool();
            this.engraved_17th = br.ReadBool();
        }

        /// <summary>
        /// Only the low 13 bits of id and the low 2 bits of num_params are written, and the
        /// remaining bits are zero. Example: id 1 with num_params 1 gives 1 + (1 &lt;&lt; 13) =
        /// 0x2001, which is bytes 01 20 00 00 on a little-endian machine.
        /// </summary>
        public void MakeData()
        {
            var bw = new BitWriter();

            bw.Write(this.id, 13);
            bw.Write(this.num_params, 2);
            bw.Write(this.mosaic_15th);
            bw.Write(this.unused_16th);
            bw.Write(this.engraved_17th);

            this.addon_data = bw.GetBytes();
        }

        public static string GetAddonHeadOctet(int id, int num_params)
        {
            // The addon built here has all three flags false.
            ADDON addon = new ADDON();

            addon.id = id;
            addon.num_params = num_params;

            return addon.GetAddonHeadOctet();
        }

        public string GetAddonHeadOctet()
        {
            this.MakeData();

            // Yields 8 uppercase hex digits, e.g. "01200000" for id 1 with one parameter on a
            // little-endian machine.
            return BitConverter.ToString(this.addon_data).Replace("-", "");
        }

    }

    /// <summary>
    /// Being a struct, its copies share the addons list and the AddonsDB dictionary but not
    /// addon_count or the other fields, so changes made through a copy can leave the list and the
    /// count out of step.
    /// </summary>
    public struct ITEMDATA
    {
        public List<ADDON> addons;

        //INFO:by default it's unknown type
        public ITEMTYPE type;

        /// <summary>
        /// Set by ReadOctet to the manager's dictionary; it is null when the manager was built
        /// without a definition file, and AddAddon and ReplaceAddon then throw.
        /// </summary>
        public Dictionary<int, ADDON> AddonsDB;

        //4 bytes
        public int id; //oid
        //2 bytes
        public short socket_count;
        //4 * socket_count bytes
        public int[] sockets_id;



        //weapon, armor, ornament ---start
        //4 bytes
        public int id_type;
        public int lvl;
        //weapon, armor, ornament ---end

        //armor  ---start
        //4 bytes
        public int hp;
        public int mp;
        public int armor;
        //armor ---end

        //ornament  ---start
        public int m_atc;
        public int f_atc;
        //ornament  ---end

        //weapon  ---start
        public float atc_pause;
        public int atc_speed_i;
        public float atc_speed_f;

        public float atc_range;
        public float atc_short_range;
        public int f_atc_min;
        public int f_atc_max;
        public int m_atc_min;
        public int m_atc_max;
        //weapon  ---end

        //armor, ornament  ---start
        public int f_def;
        public int metal_def;
        public int wood_def;
        public int water_def;
        public int fire_def;
        public int earth_def;
        //armor, ornament  ---end

        public int durability;
        public int durability_max;
        public int id_ammotype;

        //weapon   ---start
        public int is_ammo_required;
        //weapon   ---end

        //2*2 bytes
        public ushort req_classmask;
        public ushort req_level;
        public ushort req_strength;//str
        public ushort req_dexterity;//agi
        public ushort req_intellect;//intel
        public ushort req_vitality;//vit

        
        /// <summary>
        /// GenerateOctet writes this value and uses it as the loop bound over addons, so it must
        /// not exceed addons.Count; RemoveAddonAt and AddAddon change it by one together with the
        /// list.
        /// </summary>
        public int addon_count;

        public byte creator_len;
        //creator_len bytes
        public byte[] creator_bytes;

        //2 bytes
        public short EssenceSize;
        // 1 byte
        public byte flags;

        // 2 bytes
        public short sockets_flag;

        /// <summary>
        /// An out-of-range index throws from RemoveAt before the count is touched.
        /// </summary>
        public void RemoveAddonAt(int index)
        {
            addons.RemoveAt(index);
            addon_count -= 1;
        }

        /// <summary>
        /// The indexer copies the struct out of the dictionary, so changes here never alter the
        /// stored definition, and an unknown id throws KeyNotFoundException. A value of -1 leaves
        /// that parameter at the definition's value, and a parameter is only set when num_params
        /// reaches its position.
        /// </summary>
        public void AddAddon(int id, double param1 = -1, int param2 = -1, int param3 = -1)
        {
            ADDON add = AddonsDB[id]; // Copy of addon
            if (add.num_params > 0)
            {
                if (param1 > -1)
                {
                    add.param1 = (int)Math.Round(param1);
                }
                if (param2 > -1 && add.num_params > 1)
                {
                    add.param2 = param2;
                }
                if (param3 > -1 && add.num_params > 2)
                {
                    add.param3 = param3;
                }

                // Error Prevent           
                if (add.type != ADDONTYPE.ability)
                {// getting addon type from config file
                    // Every non-ability addon is written with exactly one parameter, so param2 and
                    // param3 set above are not emitted. For attack_speed and floated, a given
                    // param1 replaces the plain rounding above: 15.1 becomes 302 and 17.569
                    // becomes 1757. When the definition has zero parameters, none of this runs.
                    add.num_params = 1;
                    if (add.type == ADDONTYPE.attack_speed && param1 > -1)
                    {
                        // If you want represent 15.1% you must multiply 15.1 * 20 then round it
                        add.param1 = (int)Math.Round(param1 * 20);
                    }
                    else if (add.type == ADDONTYPE.floated && param1 > -1)
                    {
                        // If you want represent 17.569% you must multiply 17.569 * 100 then round it
                        add.param1 = (int)Math.Round(param1 * 100);
                    }
                }
            }

            // Rebuilds the head from the id and the possibly reduced num_params, so the count
            // stored in the head matches the parameters GenerateOctet writes; all flags come out
            // false.
            add.MakeData();
            this.addons.Add(add);
            this.addon_count += 1;
        }

        /// <summary>
        /// Matches descriptions by case-insensitive substring. Each match removes every addon with
        /// that id, and the loop keeps enumerating the old list because the field is replaced
        /// rather than edited.
        /// </summary>
        public void RemoveByDesc(string desc)
        {
            foreach (var add in addons)
            {
                if (add.desc != null && add.desc.ToLower().Contains(desc.ToLower()))
                {
                    this.addons = addons.Where(val => val.id != add.id).ToList();
                    this.addon_count -= 1;
                }
            }

        }

        /// <summary>
        /// Each addon with old_id is swapped for a fresh copy of the new_id definition, with a
        /// rebuilt head and the definition's parameter values; the count stays the same. new_id is
        /// only looked up when old_id is present, so an unknown new_id throws only then.
        /// </summary>
        public void ReplaceAddon(int old_id, int new_id)
        {
            ADDON[] a = new ADDON[addons.Count];
            for (int i = 0; i < addons.Count; i++)
            {
                if (addons[i].id == old_id)
                {
                    ADDON add = AddonsDB[new_id];
                    add.MakeData();
                    a[i] = add;
                }
                else
                {
                    a[i] = addons[i];
                }
            }

            this.addons = a.ToList();
        }

        private float int2float(int number)
        {
            // Reinterprets the int's four bytes as a float, bit for bit, rather than converting
            // the number.
            byte[] bytes = BitConverter.GetBytes(number);
            return BitConverter.ToSingle(bytes, 0);
        }
    }


    public class OctetManager
    {
        private Dictionary<int, ADDON> AddonsDB;



        /// <summary>
        /// Each line must read id;num_params;type;description. A blank line or a non-number throws
        /// FormatException, fewer than four fields throws IndexOutOfRangeException, and a repeated
        /// id throws ArgumentException from Dictionary.Add; text after a fourth semicolon is
        /// dropped from the description.
        /// </summary>
        public OctetManager(string UdE_Addons_fn)
        {
            //id;num_params;addon_type;description
            using (StreamReader sr = File.OpenText(UdE_Addons_fn))
            {
                AddonsDB = new Dictionary<int, ADDON>();
                string s = "";
                while ((s = sr.ReadLine()) != null)
                {
                    var arr = s.Split(new char[] { ';' });

                    ADDON addon = new ADDON();
                    addon.id = Convert.ToInt32(arr[0]);
                    addon.num_params = Convert.ToInt32(arr[1]);
                    addon.type = (ADDONTYPE)Convert.ToInt32(arr[2]);
                    addon.desc = arr[3];

                    AddonsDB.Add(addon.id, addon);
                }
            }
        }
        /// <summary>
        /// Leaves AddonsDB null: reading and writing still work, but addons get no description or
        /// type.
        /// </summary>
        public OctetManager()
        {
        }

        public ITEMDATA ReadOctet(string sOctet, ITEMTYPE item_type = ITEMTYPE.auto)
        {
            return this.ReadOctet(Hex2Bytes(sOctet), item_type);
        }

        /// <summary>
        /// Numbers are read little-endian, as BinaryReader does, and a record shorter than its own
        /// counts call for throws EndOfStreamException. The requirement fields are read in the
        /// order level, class mask, strength, vitality, dexterity, intellect, and GenerateOctet
        /// repeats that order.
        /// </summary>
        public ITEMDATA ReadOctet(byte[] octet, ITEMTYPE item_type = ITEMTYPE.auto)
        {
            ITEMDATA it = new ITEMDATA();
            it.AddonsDB = AddonsDB;

            it.type = item_type;

            using (var memoryStream = new MemoryStream(octet))
            using (var br = new BinaryReader(memoryStream))
            {
                it.req_level = br.ReadUInt16();
                it.req_classmask = br.ReadUInt16();
                it.req_strength = br.ReadUInt16();
                it.req_vitality = br.ReadUInt16();
                it.req_dexterity = br.ReadUInt16();
                it.req_intellect = br.ReadUInt16();
                it.durability = br.ReadInt32();
                it.durability_max = br.ReadInt32();
                it.EssenceSize = br.ReadInt16();
                it.flags = br.ReadByte();
                it.creator_len = br.ReadByte();
                it.creator_bytes = br.ReadBytes(it.creator_len);

                switch (it.type)
                {
                    case ITEMTYPE.auto:
                        // With auto, an EssenceSize of 44 means weapon. Otherwise the next int is
                        // peeked, with zero meaning ornament and anything else meaning armor, and
                        // the stream steps back 4 bytes so that the same int is read again as
                        // f_atc or f_def below.
                        if (it.EssenceSize == 44)
                        {
                            it.type = ITEMTYPE.weapon;
                        }
                        else
                        {
                            it.type = br.ReadInt32() == 0 ? ITEMTYPE.ornament : ITEMTYPE.armor;
                            br.BaseStream.Position -= 4;
                        }
                        break;
                }

                switch (it.type)
                {
                    case ITEMTYPE.weapon:
                        it.is_ammo_required = br.ReadInt32();
                        it.id_type = br.ReadInt32();
                        it.lvl = br.ReadInt32();
                        it.id_ammotype = br.ReadInt32();
                        it.f_atc_min = br.ReadInt32();
                        it.f_atc_max = br.ReadInt32();
                        it.m_atc_min = br.ReadInt32();
                        it.m_atc_max = br.ReadInt32();

                        it.atc_speed_i = br.ReadInt32();

                        it.atc_range = br.ReadSingle();
                        it.atc_short_range = br.ReadSingle();
                        // Derived here and not written back: atc_speed_i of 20 gives 1.0, and
                        // GenerateOctet writes atc_speed_i, so changing atc_pause alone leaves the
                        // output unchanged.
                        it.atc_pause = it.atc_speed_i / 20.0f;
                        break;
                    case ITEMTYPE.armor:
                        it.f_def = br.ReadInt32();
                        it.armor = br.ReadInt32();
                        it.mp = br.ReadInt32();
                        it.hp = br.ReadInt32();
                        break;
                    case ITEMTYPE.ornament:
                        it.f_atc = br.ReadInt32();
                        it.m_atc = br.ReadInt32();
                        it.f_def = br.ReadInt32();
                        it.armor = br.ReadInt32();
                        break;
                }

                if (it.type != ITEMTYPE.weapon)
                {// weapon has no such values
                    it.metal_def = br.ReadInt32();
                    it.wood_def = br.ReadInt32();
                    it.water_def = br.ReadInt32();
                    it.fire_def = br.ReadInt32();
                    it.earth_def = br.ReadInt32();
                }


                it.socket_count = br.ReadInt16();
                it.sockets_flag = br.ReadInt16();
                // A negative socket_count makes this array allocation throw OverflowException.
                it.sockets_id = new int[it.socket_count];
                for (var i = 0; i < it.socket_count; i++)
                {
                    it.sockets_id[i] = br.ReadInt32();
                }


                it.addon_count = br.ReadInt32();
                // A negative addon_count throws here, from the List capacity argument.
                it.addons = new List<ADDON>(it.addon_count);
                for (var j = 0; j < it.addon_count; j++)
                {
                    it.addons.Add(ReadAddon(br));
                }
            }


            return it;
        }

        public string GenerateOctetS(ITEMDATA it)
        {
            // Lowercase hex without separators, two digits per byte, unlike the uppercase addon
            // heads.
            return BitConverter.ToString(this.GenerateOctet(it)).Replace("-", "").ToLowerInvariant();
        }
        /// <summary>
        /// Writes the fields in ReadOctet's order, so a record read and written without edits comes
        /// back the same, apart from any bytes after the addons, as long as creator_len still
        /// equals creator_bytes.Length. An item whose type is still auto gets no type block but
        /// does get the five element defences.
        /// </summary>
        public byte[] GenerateOctet(ITEMDATA it)
        {
            it.AddonsDB = AddonsDB;

            var memory_stream = new MemoryStream();
            using (var bw = new BinaryWriter(memory_stream))
            {
                bw.Write(it.req_level);
                bw.Write(it.req_classmask);
                bw.Write(it.req_strength);
                bw.Write(it.req_vitality);
                bw.Write(it.req_dexterity);
                bw.Write(it.req_intellect);
                bw.Write(it.durability);
                bw.Write(it.durability_max);
                bw.Write(it.EssenceSize);
                bw.Write(it.flags);
                bw.Write(it.creator_len);
                bw.Write(it.creator_bytes);

                switch (it.type)
                {
                    case ITEMTYPE.weapon:
                        bw.Write(it.is_ammo_required);
                        bw.Write(it.id_type);
                        bw.Write(it.lvl);
                        bw.Write(it.id_ammotype);
                        bw.Write(it.f_atc_min);
                        bw.Write(it.f_atc_max);
                        bw.Write(it.m_atc_min);
                        bw.Write(it.m_atc_max);

                        bw.Write(it.atc_speed_i);

                        bw.Write(it.atc_range);
                        bw.Write(it.atc_short_range);
                        break;
                    case ITEMTYPE.armor:
                        bw.Write(it.f_def);
                        bw.Write(it.armor);
                        bw.Write(it.mp);
                        bw.Write(it.hp);
                        break;
                    case ITEMTYPE.ornament:
                        bw.Write(it.f_atc);
                        bw.Write(it.m_atc);
                        bw.Write(it.f_def);
                        bw.Write(it.armor);
                        break;
                }

                if (it.type != ITEMTYPE.weapon)
                {// weapon has no such values
                    bw.Write(it.metal_def);
                    bw.Write(it.wood_def);
                    bw.Write(it.water_def);
                    bw.Write(it.fire_def);
                    bw.Write(it.earth_def);
                }

                bw.Write(it.socket_count);
                bw.Write(it.sockets_flag);
                // sockets_id must hold at least socket_count entries, or the indexer throws.
                for (var i = 0; i < it.socket_count; i++)
                {
                    bw.Write(it.sockets_id[i]);
                }

                bw.Write(it.addon_count);
                for (var i = 0; i < it.addon_count; i++)
                {
                    var addon = it.addons[i];
                    // Each head must be exactly 4 bytes for ReadAddon to read it back. The
                    // parameter count used here comes from num_params on the struct, not from the
                    // head, so the two must agree.
                    bw.Write(addon.addon_data);
                    if (addon.num_params > 0)
                    {
                        bw.Write(addon.param1);
                        if (addon.num_params > 1)
                        {
                            bw.Write(addon.param2);
                            if (addon.num_params > 2)
                            {
                                bw.Write(addon.param3);
                            }
                        }
                    }
                }
            }

            // ToArray still works after disposing the writer has closed the stream.
            return memory_stream.ToArray();
        }

        /// <summary>
        /// num_params comes from 2 bits, so 0 to 3 parameter ints follow the head. Addons whose id
        /// is absent from the definitions keep a null desc and the normal type.
        /// </summary>
        public ADDON ReadAddon(BinaryReader br)
        {
            ADDON addon = new ADDON();
            addon.ReadData(br.ReadBytes(4));

            if (addon.num_params > 0)
            {
                addon.param1 = br.ReadInt32();
                if (addon.num_params > 1)
                {
                    addon.param2 = br.ReadInt32();
                    if (addon.num_params > 2)
                    {
                        addon.param3 = br.ReadInt32();
                    }
                }
            }

            //Заполняем описание, если нужно
            if (AddonsDB != null && AddonsDB.ContainsKey(addon.id))
            {
                addon.desc = AddonsDB[addon.id].desc;
                addon.type = AddonsDB[addon.id].type;
            }
            return addon;
        }

        static byte[] Hex2Bytes(string str)
        {
            // An odd-length string drops its last digit, and a pair that is not hex throws
            // FormatException.
            byte[] res = new byte[str.Length / 2];
            for (int i = 0; i < res.Length; i++)
            {
                res[i] = Convert.ToByte(str.Substring(i * 2, 2), 16);
            }
            return res;
        }
    }
}
