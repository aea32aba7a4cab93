// Stand-in for the game's web service (table_action.php, generate_unique_code.php,
// get_money_by_user.php): it answers in this process by the path's file name, whatever the host.
// State: an account balance per user_id and the list of table actions received.
using System.Collections.Generic;
using System.Text.Json;

public static class WebService
{
    public static readonly Dictionary<string, int> balances = new Dictionary<string, int>();
    public static readonly List<Dictionary<string, string>> actions = new List<Dictionary<string, string>>();
    static int codes;
    /// <summary>While set, the service cannot be reached: every request is an HTTP error (503).</summary>
    public static bool down;

    public static void OpenAccount(string userId, int balance)
    {
        balances[userId] = balance;
    }

    public static void Clear()
    {
        balances.Clear();
        actions.Clear();
        down = false;
    }

    public static (int status, string text) Answer(string url, Dictionary<string, string> form)
    {
        if (down)
        {
            return (503, "Service Unavailable");
        }
        string file = url.Substring(url.LastIndexOf('/') + 1);
        form.TryGetValue("user_id", out string user);
        switch (file)
        {
            case "table_action.php":
                actions.Add(new Dictionary<string, string>(form));
                if (user == null || !balances.ContainsKey(user))
                {
                    return Response("False", "Unknown user", null);
                }
                int amount = int.Parse(form["amount"]);
                string type = form["action_type"];
                balances[user] += type == "win" || type == "draw" ? amount : -amount;
                return Response("True", type + " of " + amount + " saved", null);
            case "generate_unique_code.php":
                return Response("True", null, new { unique_code = "R" + (++codes).ToString("D6") });
            case "get_money_by_user.php":
                if (user == null || !balances.ContainsKey(user))
                {
                    return Response("False", "Unknown user", null);
                }
                return Response("True", null, new { user_balance = balances[user].ToString() });
            default:
                return (404, "Not Found");
        }
    }

    static (int, string) Response(string type, string message, object data)
    {
        return (200, JsonSerializer.Serialize(new { response = new { type, responseMsg = message, responseData = data } }));
    }
}
