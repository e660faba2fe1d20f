// Stand-in for the game's GameSparks server (its cloud code and its virtual goods). Not part of the
// SDK: a plain local server that answers the requests the game sends, keeping the player's state in
// gamesparks.json in Application.persistentDataPath. Cards are drawn from the game's card table, a
// CSV file whose path the host sets in LocalServer.cardDataPath (column 0 the card id, last column
// its rarity). Purchases with real money are always refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace GameSparks.Core
{
    public static class LocalServer
    {
        /// <summary>The game's card table (CSV) that packs and the daily card draw from.</summary>
        public static string cardDataPath;

        const long ZeppelinCooldown = 480;          // seconds, as UIZeppelinReward counts down
        const long FreePackCooldown = 28790;        // seconds, as UICards counts down
        const long DailyCardPeriod = 28500000;      // milliseconds, as UIStore.SetupDaily counts down

        /// <summary>Rocket Cola price of each virtual good the game buys with "RC".</summary>
        static readonly Dictionary<string, long> prices = new Dictionary<string, long>
        {
            { "PB", 100 }, { "TC2", 10 }, { "TC24", 100 }, { "D4", 20 }, { "D24", 60 }, { "CHT", 5 },
            { "RK", 50 }, { "IR", 10 }, { "IU", 10 }, { "CN1", 10 }, { "CN2", 100 }, { "CN3", 250 },
        };

        class State
        {
            public string userId;
            public Dictionary<string, long> currencies = new Dictionary<string, long> { { "RC", 0 } };
            public Dictionary<string, long> virtualGoods = new Dictionary<string, long>();
            public List<string> cards = new List<string>();
            public Dictionary<string, object> progress = new Dictionary<string, object>();
            public long lastDaily, daysInARow, lastZeppelin, lastFreePack;
            public string dailyCard;
            public long dailyCardTime;
        }

        static System.Random random = new System.Random(1);

        static string FilePath => Path.Combine(Application.persistentDataPath, "gamesparks.json");

        internal static void Reset() => random = new System.Random(1);

        internal static Dictionary<string, object> Handle(string request, Dictionary<string, object> data)
        {
            var state = File.Exists(FilePath) ? Json.Read<State>(File.ReadAllText(FilePath)) : new State();
            Dictionary<string, object> answer;
            switch (request)
            {
                case "DeviceAuthenticationRequest":
                case "GooglePlayConnectRequest":
                    if (state.userId == null) state.userId = Guid.NewGuid().ToString("N").Substring(0, 24);
                    answer = new Dictionary<string, object> { { "userId", state.userId } };
                    break;
                case "AccountDetailsRequest":
                    answer = new Dictionary<string, object>
                    {
                        { "userId", state.userId },
                        { "currencies", state.currencies.ToDictionary(c => c.Key, c => (object)c.Value) },
                        { "virtualGoods", state.virtualGoods.Where(g => g.Value > 0).ToDictionary(g => g.Key, g => (object)g.Value) },
                    };
                    break;
                case "BuyVirtualGoodsRequest":
                    answer = Buy(state, data["currencyShortCode"] as string, data["shortCode"] as string, (long)data["quantity"]);
                    break;
                case "ConsumeVirtualGoodRequest":
                    answer = Take(state, data["shortCode"] as string, (long)data["quantity"])
                        ? new Dictionary<string, object>()
                        : Error("shortCode", "INSUFFICIENT_QUANTITY");
                    break;
                case "GooglePlayBuyGoodsRequest":
                    answer = Error("verificationError", "purchase not verified");
                    break;
                case "AnalyticsRequest":
                    answer = new Dictionary<string, object>();
                    break;
                case "LogEventRequest":
                    var scriptData = LogEvent(state, data["eventKey"] as string, data);
                    answer = scriptData == null
                        ? Error("eventKey", "INVALID")
                        : new Dictionary<string, object> { { "scriptData", scriptData } };
                    break;
                default:
                    answer = Error("@class", "UNSUPPORTED");
                    break;
            }
            if (request != "AnalyticsRequest")
                File.WriteAllText(FilePath, Json.Write(state));
            return answer;
        }

        static Dictionary<string, object> Error(string key, string message) =>
            new Dictionary<string, object> { { "error", new Dictionary<string, object> { { key, message } } } };

        static Dictionary<string, object> Buy(State state, string currency, string shortCode, long quantity)
        {
            if (!prices.TryGetValue(shortCode ?? "", out long price))
                return Error("shortCode", "UNRECOGNISED");
            if (!state.currencies.TryGetValue(currency ?? "", out long balance) || balance < price * quantity)
                return Error("currency" + currency, "INSUFFICIENT_FUNDS");
            state.currencies[currency] = balance - price * quantity;
            Give(state, shortCode, quantity);
            var item = new Dictionary<string, object> { { "shortCode", shortCode }, { "quantity", quantity } };
            return new Dictionary<string, object> { { "boughtItems", new List<object> { item } } };
        }

        static void Give(State state, string shortCode, long quantity)
        {
            state.virtualGoods.TryGetValue(shortCode, out long owned);
            state.virtualGoods[shortCode] = owned + quantity;
        }

        static bool Take(State state, string shortCode, long quantity)
        {
            if (shortCode == null || !state.virtualGoods.TryGetValue(shortCode, out long owned) || owned < quantity)
                return false;
            state.virtualGoods[shortCode] = owned - quantity;
            return true;
        }

        /// <summary>The cloud code of each event the game logs; null for an event it doesn't know.</summary>
        static Dictionary<string, object> LogEvent(State state, string eventKey, Dictionary<string, object> data)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            bool collect = data.TryGetValue("collect", out var c) && (string)c == "true";
            switch (eventKey)
            {
                case "SaveProgress":
                    return new Dictionary<string, object> { { "success", SaveProgress(state, data) } };

                case "LoadProgress":
                {
                    var answer = new Dictionary<string, object>();
                    object value = state.progress;
                    foreach (var key in ((data["Path"] as string) ?? "").Split('.', StringSplitOptions.RemoveEmptyEntries))
                        value = value is Dictionary<string, object> d && d.TryGetValue(key, out var v) ? v : null;
                    if (value != null && !(value is Dictionary<string, object> doc && doc.Count == 0))
                        answer["data"] = value as string ?? Json.Write(value);
                    return answer;
                }

                case "MyCards":
                    return new Dictionary<string, object> { { "cards", state.cards.Cast<object>().ToList() } };

                case "OpenPack":
                {
                    var pack = data["pack"] as string;
                    string[] best;
                    switch (pack)
                    {
                        case "FreePack": best = new[] { "Normal", "Rare" }; break;
                        case "NormalPack": best = new[] { "Rare" }; break;
                        case "EpicPack": best = new[] { "Epic" }; break;
                        case "LegendaryPack": best = new[] { "Legendary", "Mythical" }; break;
                        default: best = null; break;
                    }
                    var earned = new List<string>();
                    if (best != null && state.virtualGoods.TryGetValue(pack, out long owned) && owned > 0)
                        earned = new[] { Draw(best), Draw("Normal", "Rare"), Draw("Normal", "Rare") }.Where(id => id != null).ToList();
                    if (earned.Count == 0)
                        return new Dictionary<string, object> { { "success", false } };
                    Take(state, pack, 1);
                    state.cards.AddRange(earned);
                    return new Dictionary<string, object> { { "success", true }, { "earned", earned.Cast<object>().ToList() } };
                }

                case "DLYSmarteX":
                {
                    long nowMs = now * 1000;
                    if (state.dailyCard == null || nowMs - state.dailyCardTime >= DailyCardPeriod)
                    {
                        state.dailyCard = Draw("Epic", "Legendary", "Mythical") ?? "";
                        state.dailyCardTime = nowMs;
                    }
                    return new Dictionary<string, object> { { "time", nowMs - state.dailyCardTime }, { "card", state.dailyCard } };
                }

                case "GetDS":
                    if (string.IsNullOrEmpty(state.dailyCard) || !Take(state, "DX", 1))
                        return new Dictionary<string, object> { { "success", false } };
                    state.cards.Add(state.dailyCard);
                    return new Dictionary<string, object> { { "success", true }, { "earned", new List<object> { state.dailyCard } } };

                case "DLY":
                {
                    // Days counted in UTC; a missed day starts the row again, and it runs over the eight rewards.
                    long today = now / 86400, last = state.lastDaily / 86400;
                    bool available = state.lastDaily == 0 || today > last;
                    long day = state.lastDaily != 0 && today == last + 1 ? state.daysInARow % 8 : 0;
                    if (!available)
                        return new Dictionary<string, object> { { "available", false }, { "daysInARow", state.daysInARow } };
                    if (collect)
                    {
                        // The rewards UIDailyReward shows: crystals on the 3rd and 6th day, 10 Rocket Cola on the 8th, gold otherwise.
                        if (day == 2) Give(state, "TC1", 1);
                        else if (day == 5) Give(state, "TC1", 2);
                        else if (day == 7) state.currencies["RC"] = state.currencies.GetValueOrDefault("RC") + 10;
                        else Give(state, "CNB", 1);
                        state.lastDaily = now;
                        state.daysInARow = day + 1;
                    }
                    return new Dictionary<string, object> { { "available", true }, { "daysInARow", day } };
                }

                case "Zeppelin":
                    return Cooldown(ref state.lastZeppelin, ZeppelinCooldown, now, collect, () =>
                    {
                        // The wheel's eight fields: one of crystals, one of Rocket Cola, six of gold.
                        switch (random.Next(8))
                        {
                            case 0: Give(state, "TC1", 1); return "TC1";
                            case 1: state.currencies["RC"] = state.currencies.GetValueOrDefault("RC") + 10; return "COLA10";
                            default: Give(state, "CNB", 1); return "CNB";
                        }
                    });

                case "FreePack":
                    return Cooldown(ref state.lastFreePack, FreePackCooldown, now, collect, () =>
                    {
                        Give(state, "FreePack", 1);
                        return "FreePack";
                    });

                default:
                    return null;
            }
        }

        /// <summary>A reward that can be collected once per cool-down; elapsedLast is the seconds since the last one while it waits.</summary>
        static Dictionary<string, object> Cooldown(ref long last, long cooldown, long now, bool collect, Func<string> reward)
        {
            bool available = last == 0 || now - last >= cooldown;
            string given = "";
            if (available && collect)
            {
                given = reward();
                last = now;
            }
            return new Dictionary<string, object>
            {
                { "available", available }, { "reward", given }, { "elapsedLast", available ? 0 : now - last },
            };
        }

        /// <summary>A full save replaces one map's document; any other save sets each of its dotted paths.</summary>
        static bool SaveProgress(State state, Dictionary<string, object> data)
        {
            object save;
            try { save = Json.Parse(data["MapData"] as string); }
            catch (JsonException) { return false; }
            if (!(save is Dictionary<string, object> fields))
                return false;
            if ((data["Full"] as string) == "True" && data.TryGetValue("MapID", out var mapID) && mapID is string id)
            {
                state.progress[id] = fields;
                return true;
            }
            foreach (var field in fields)
            {
                var path = field.Key.Split('.');
                var doc = state.progress;
                for (int i = 0; i < path.Length - 1; i++)
                {
                    if (!(doc.TryGetValue(path[i], out var next) && next is Dictionary<string, object> child))
                        doc[path[i]] = child = new Dictionary<string, object>();
                    doc = child;
                }
                doc[path[path.Length - 1]] = field.Value;
            }
            return true;
        }

        /// <summary>A random card id of one of the rarities (any card if none has them), or null without card data.</summary>
        static string Draw(params string[] rarities)
        {
            if (cardDataPath == null || !File.Exists(cardDataPath))
                return null;
            var cards = File.ReadAllLines(cardDataPath)
                .Select(line => line.Split(','))
                .Where(f => f.Length > 1 && f[0].Trim().Length > 0)
                .Select(f => (id: f[0].Trim(), rarity: f[f.Length - 1].Trim()))
                .Where(card => new[] { "Normal", "Rare", "Epic", "Legendary", "Mythical" }.Contains(card.rarity))
                .ToList();
            var pick = cards.Where(card => rarities.Contains(card.rarity)).ToList();
            if (pick.Count == 0) pick = cards;
            return pick.Count == 0 ? null : pick[random.Next(pick.Count)].id;
        }
    }

    /// <summary>JSON to and from plain dictionaries, lists, longs, doubles, strings and bools.</summary>
    static class Json
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = true,
            Converters = { new PlainConverter() },
        };

        public static object Parse(string json) => JsonSerializer.Deserialize<object>(json, options);

        public static T Read<T>(string json) => JsonSerializer.Deserialize<T>(json, options);

        public static string Write(object value) => JsonSerializer.Serialize(value, options);

        class PlainConverter : JsonConverter<object>
        {
            public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                switch (reader.TokenType)
                {
                    case JsonTokenType.StartObject:
                        var dict = new Dictionary<string, object>();
                        while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
                        {
                            string key = reader.GetString();
                            reader.Read();
                            dict[key] = Read(ref reader, typeToConvert, options);
                        }
                        return dict;
                    case JsonTokenType.StartArray:
                        var list = new List<object>();
                        while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                            list.Add(Read(ref reader, typeToConvert, options));
                        return list;
                    case JsonTokenType.String: return reader.GetString();
                    case JsonTokenType.Number: return reader.TryGetInt64(out long l) ? l : reader.GetDouble();
                    case JsonTokenType.True: return true;
                    case JsonTokenType.False: return false;
                    default: return null;
                }
            }

            public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options) =>
                JsonSerializer.Serialize(writer, value, value.GetType(), options);
        }
    }
}
