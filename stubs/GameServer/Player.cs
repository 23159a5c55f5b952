// Part of the stand-in of the game's server (GameServer.cs): what it keeps for one player - wool,
// inventory, progress through the levels and saved values - and the rules by which the player's
// requests change them. Prices and rewards are the server's own (ServerConfig.cs), not what the
// game sends.
using System.Collections.Generic;
using System.Globalization;
using LitJson;

internal sealed class Player
{
    private static readonly string[] s_Flags = { "star1", "star2", "star3", "fleece", "skipped", "unlocked" };

    public readonly string Id;
    public readonly List<string> Friends = new List<string>();
    public int Wool;
    public readonly Dictionary<string, int> Items = new Dictionary<string, int>();
    // By level, counted from 1: the best score and the flags won, as the game submits them.
    public readonly SortedDictionary<int, JsonData> Progress = new SortedDictionary<int, JsonData>();
    public readonly Dictionary<string, JsonData> Saved = new Dictionary<string, JsonData>();

    public Player(string id)
    {
        Id = id;
    }

    public int BestScore(int level)
    {
        JsonData record;
        return Progress.TryGetValue(level, out record) ? (int)record["highscore"] : 0;
    }

    /// <summary>
    /// Everything the game syncs at login and at each new session.
    /// </summary>
    public JsonData Account(JsonData rankings)
    {
        JsonData account = GameServer.Json("id", Id);
        account["currencies"] = Balance()["currencies"];
        account["items"] = Inventory()["items"];
        JsonData progress = new JsonData();
        progress.SetJsonType(JsonType.Array);
        foreach (JsonData record in Progress.Values)
            progress.Add(record);
        account["progress"] = progress;
        account["rankings"] = rankings;
        account["save"] = SavedValues();
        account["config"] = ServerConfig.Config;
        return account;
    }

    public JsonData Balance()
    {
        return GameServer.Json("currencies", GameServer.Json("wool", Wool));
    }

    public JsonData Inventory()
    {
        JsonData items = GameServer.Json();
        foreach (KeyValuePair<string, int> item in Items)
        {
            JsonData entry = new JsonData();
            entry["game_id"] = item.Key;
            entry["type"] = ServerConfig.ItemType(item.Key);
            entry["quantity"] = item.Value;
            items[item.Key] = entry;
        }
        return GameServer.Json("items", items);
    }

    /// <summary>
    /// Bought with wool at the server's price. A purchase with a store receipt is real money, which
    /// the store's billing grants, not this server: it is refused as a bad request.
    /// </summary>
    public Answer Purchase(JsonData sent)
    {
        string itemId = (string)sent["item_id"];
        if (sent.Keys.Contains("receipt"))
            return Answer.Error(400, "RECEIPT_REFUSED");
        int price = ServerConfig.Price(itemId);
        if (price < 0)
            return Answer.Error(400, "UNKNOWN_ITEM");
        if (Wool < price)
            return Answer.Error(400, "INSUFFICIENT_FUNDS");
        Wool -= price;
        int held;
        Items.TryGetValue(itemId, out held);
        Items[itemId] = ServerConfig.ItemType(itemId) == "unlock" ? 1 : held + 1;
        JsonData answer = Balance();
        answer["items"] = Inventory()["items"];
        return new Answer(200, answer);
    }

    public Answer Consume(string itemId, int quantity)
    {
        int held;
        if (!Items.TryGetValue(itemId, out held) || held < quantity)
            return Answer.Error(400, "NOT_IN_INVENTORY");
        if (held == quantity)
            Items.Remove(itemId);
        else
            Items[itemId] = held - quantity;
        return new Answer(200, Inventory());
    }

    /// <summary>
    /// Wool for a game event (a rating, a post), as much as the config gives for it.
    /// </summary>
    public Answer Reward(string rewardId)
    {
        int amount = ServerConfig.Reward(rewardId);
        if (amount < 0)
            return Answer.Error(400, "UNKNOWN_REWARD");
        Wool += amount;
        return new Answer(200, Balance());
    }

    /// <summary>
    /// A level's result, a skip or a boss unlock: the best score and every flag ever won are kept,
    /// and each star and golden fleece won for the first time earns the config's wool.
    /// </summary>
    public Answer SubmitProgress(JsonData sent)
    {
        int level = (int)Number(sent["level"]);
        JsonData record;
        if (!Progress.TryGetValue(level, out record))
        {
            record = new JsonData();
            record["level"] = level;
            record["highscore"] = 0;
            foreach (string flag in s_Flags)
                record[flag] = false;
            Progress[level] = record;
        }
        if (sent.Keys.Contains("highscore"))
            record["highscore"] = System.Math.Max((int)record["highscore"], (int)Number(sent["highscore"]));
        foreach (string flag in s_Flags)
        {
            if (!sent.Keys.Contains(flag) || !(bool)sent[flag] || (bool)record[flag])
                continue;
            record[flag] = true;
            if (flag.StartsWith("star"))
                Wool += ServerConfig.Reward("level_rewards.star");
            else if (flag == "fleece")
                Wool += ServerConfig.Reward("level_rewards.golden_fleece");
        }
        return new Answer(200, Balance());
    }

    /// <summary>
    /// Each key sent holds {"value", "type"}: "keep-high" and "keep-low" keep the higher or lower
    /// of the held and the sent number, "replace" takes the sent value.
    /// </summary>
    public Answer Save(JsonData sent)
    {
        foreach (string key in sent.Keys)
        {
            JsonData value = sent[key]["value"];
            string type = (string)sent[key]["type"];
            JsonData held;
            if (Saved.TryGetValue(key, out held) &&
                ((type == "keep-high" && Number(held) >= Number(value)) || (type == "keep-low" && Number(held) <= Number(value))))
                continue;
            Saved[key] = value;
        }
        return new Answer(200, GameServer.Json("save", SavedValues()));
    }

    private JsonData SavedValues()
    {
        JsonData saved = GameServer.Json();
        foreach (KeyValuePair<string, JsonData> value in Saved)
            saved[value.Key] = value.Value;
        return saved;
    }

    private static double Number(JsonData value)
    {
        if (value.IsInt)
            return (int)value;
        if (value.IsLong)
            return (long)value;
        if (value.IsDouble)
            return (double)value;
        return double.Parse(value.ToString(), CultureInfo.InvariantCulture);
    }
}
