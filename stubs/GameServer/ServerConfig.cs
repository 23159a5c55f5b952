// Part of the stand-in of the game's server (GameServer.cs): the config it sends with each sync,
// which the game reads through AppConfigData - the wool prices of what can be bought (hints, the
// tiers of level skips and boss unlocks, sheep styles), the wool given for stars, golden fleeces
// and game events, and the game's page in the store (a placeholder), where it is rated - and by
// which the server itself prices purchases and gives rewards. Items are
// "consumable" (held in numbers, used up) or "unlock" (owned once). A hint costs 100 and a first
// unlock 200, as the game's BuyHintsPanel and UnlockLevelPanel price them.
using LitJson;

internal static class ServerConfig
{
    public static readonly JsonData Config = JsonMapper.ToObject(@"{
        'prices': {
            'normal_hint': {'cost': 100, 'type': 'consumable'},
            'boss_hint': {'cost': 200, 'type': 'consumable'},
            'skip_level_1': {'cost': 150, 'type': 'consumable'},
            'skip_level_2': {'cost': 300, 'type': 'consumable'},
            'skip_level_3': {'cost': 450, 'type': 'consumable'},
            'unlock_boss_1': {'cost': 200, 'type': 'consumable'},
            'unlock_boss_2': {'cost': 400, 'type': 'consumable'},
            'sheepstyleblacksheep': {'cost': 250, 'type': 'unlock'},
            'sheepstyleblackwhite': {'cost': 500, 'type': 'unlock'},
            'sheepstyleaves': {'cost': 750, 'type': 'unlock'},
            'sheepstylebluerinse': {'cost': 1000, 'type': 'unlock'},
            'sheepstyleshaved': {'cost': 1500, 'type': 'unlock'},
            'sheepstylepink': {'cost': 2000, 'type': 'unlock'},
            'sheepstylegolden': {'cost': 2000, 'type': 'unlock'},
            'sheepstylefrench': {'cost': 3000, 'type': 'unlock'},
            'sheepstylecharleston': {'cost': 3500, 'type': 'unlock'},
            'sheepstyleangel': {'cost': 4000, 'type': 'unlock'},
            'sheepstylehippy': {'cost': 4000, 'type': 'unlock'},
            'sheepstyleskeleton': {'cost': 4500, 'type': 'unlock'},
            'sheepstylelambo': {'cost': 5000, 'type': 'unlock'},
            'sheepstylerobot': {'cost': 5500, 'type': 'unlock'},
            'sheepstylepirate': {'cost': 6500, 'type': 'unlock'},
            'sheepstylezombie': {'cost': 7500, 'type': 'unlock'},
            'sheepstyle8bit': {'cost': 8500, 'type': 'unlock'}
        },
        'level_rewards': {'star': 50, 'golden_fleece': 100},
        'social_rating': 300,
        'store_links': {'android': {'store': 'market://details?id=com.example.game', 'rate_app': 'market://details?id=com.example.game'}},
        'social_brag_friend': 100
    }");

    /// <summary>
    /// The wool price of an item that can be bought with wool; -1 for any other.
    /// </summary>
    public static int Price(string itemId)
    {
        JsonData prices = Config["prices"];
        return itemId != null && prices.Keys.Contains(itemId) ? (int)prices[itemId]["cost"] : -1;
    }

    public static string ItemType(string itemId)
    {
        JsonData prices = Config["prices"];
        return prices.Keys.Contains(itemId) ? (string)prices[itemId]["type"] : "consumable";
    }

    /// <summary>
    /// The wool given under a dotted key of the config, e.g. "level_rewards.star"; -1 when none.
    /// </summary>
    public static int Reward(string key)
    {
        JsonData node = Config;
        foreach (string part in (key ?? string.Empty).Split('.'))
        {
            if (!node.IsObject || !node.Keys.Contains(part))
                return -1;
            node = node[part];
        }
        return node.IsInt ? (int)node : -1;
    }
}
