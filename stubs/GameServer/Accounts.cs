// Stand-in game server (not the real one): the accounts, profiles and game records it keeps in memory for the account
// server (1001/1002) and the game server's queries (1114, 1115, 1121) and changes (1120 actions 41-45).
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class Account
    {
        public uint id;
        public string name;
        public string password;
        public Profile profile;
        public Record record;
        /// <summary>The token of the last account-server login; 1101 must carry it.</summary>
        public uint token;
        /// <summary>True until the first role list (1112) went out: its log type is then 1 (role created).</summary>
        public bool roleNew = true;
    }

    /// <summary>What 1114 carries (MsgAccountInfo.Get_MsgAccountInfo's order).</summary>
    public class Profile
    {
        public byte avatar;
        public byte gender;
        public ushort age = 18;
        public uint lastChangeName;
        public int interest;
        public int fans;
        public string userName;
        public string sign = "";
        public string country = "";
        public string province = "";
        public string avatarURL = "";

        public Writer Write(uint idAccount)
        {
            return new Writer().UInt(idAccount).UByte(avatar).UByte(gender).UShort(age).UInt(lastChangeName)
                .Int(interest).Int(fans).Str(userName).Str(sign).Str(country).Str(province).Str(avatarURL, 255);
        }
    }

    /// <summary>What 1115 carries (MsgGameInfo.Get_MsgGameInfo's order); weights are x100 as the client divides them.</summary>
    public class Record
    {
        public ushort level = 1;
        public uint exp;
        public uint levelExp = 100;
        public uint games;
        public uint wins;
        public uint maxWeight;
        public uint kills;
        public uint eats;
        /// <summary>Best weight of the day <see cref="todayDay"/> (days since 1970, local time).</summary>
        public uint todayWeight;
        public int todayDay;

        /// <summary>Notes a weight (x100) reached in a match: all-time and today's best.</summary>
        public void NoteWeight(uint weight)
        {
            if (weight > maxWeight)
            {
                maxWeight = weight;
            }
            int day = Today();
            if (todayDay != day)
            {
                todayDay = day;
                todayWeight = 0;
            }
            if (weight > todayWeight)
            {
                todayWeight = weight;
            }
        }

        public static int Today()
        {
            return (int)(DateTime.Now.Date - new DateTime(1970, 1, 1)).TotalDays;
        }

        public Writer Write(byte avatar, string avatarURL)
        {
            return new Writer().UByte(avatar).UByte(0).UShort(level).UInt(exp).UInt(levelExp).UInt(games).UInt(wins)
                .UInt(maxWeight).UInt(kills).UInt(eats).Str(avatarURL, 255);
        }
    }

    /// <summary>All accounts, by name and by id.</summary>
    public class Accounts
    {
        private readonly Dictionary<string, Account> byName = new Dictionary<string, Account>();
        private readonly Dictionary<uint, Account> byId = new Dictionary<uint, Account>();
        private readonly Random random = new Random();
        private uint nextId = 10001;
        public const string Guest = "guest";

        public Account Get(uint id)
        {
            Account a;
            return byId.TryGetValue(id, out a) ? a : null;
        }

        public Account GetByName(string name)
        {
            Account a;
            return byName.TryGetValue(name ?? "", out a) ? a : null;
        }

        /// <summary>The account whose profile carries that user name.</summary>
        public Account GetByUserName(string userName)
        {
            foreach (Account a in byId.Values)
            {
                if (a.profile.userName == userName)
                {
                    return a;
                }
            }
            return null;
        }

        public IEnumerable<Account> All { get { return byId.Values; } }

        private Account GetGuest(string password)
        {
            foreach (Account a in byId.Values)
            {
                if (a.name.StartsWith(Guest) && a.password == password)
                {
                    return a;
                }
            }
            return null;
        }

        /// <summary>Logs in: a new name is created with its password; a known name needs its password. "guest" (what a
        /// fresh client sends) makes a new account named "guest" + its id, which the client saves from szAccount, unless
        /// a guest account already has that password (the same client logging in again before it reloads the name).
        /// Returns null and the reason when refused; on success the account carries a fresh token.</summary>
        public Account Login(string name, string password, out string reason)
        {
            reason = null;
            if (string.IsNullOrEmpty(name))
            {
                reason = "帐号为空";
                return null;
            }
            Account a = name == Guest ? GetGuest(password) : GetByName(name);
            if (a == null)
            {
                uint id = nextId++;
                if (name == Guest)
                {
                    name = Guest + id;
                }
                a = new Account { id = id, name = name, password = password, profile = new Profile(), record = new Record() };
                a.profile.userName = name;
                byName[name] = a;
                byId[a.id] = a;
            }
            else if (a.password != password)
            {
                reason = "密码错误";
                return null;
            }
            a.token = (uint)random.Next(3, int.MaxValue);
            return a;
        }
    }
}
