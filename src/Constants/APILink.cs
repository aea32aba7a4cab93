/*
 * Holds the web service endpoint addresses as string constants, all under one shared versioned
 * base path, for callers to read directly; nothing here sends requests or builds URLs at runtime.
 */
namespace Constants
{

    /// <summary>
    /// Because these are const, each value is compiled into the code that reads it, so changing an
    /// address here needs those callers rebuilt.
    /// </summary>
    public class APILink
    {
        public const string login = "https://gameserver.example/wservice/v0.2/login.php";
        public const string verifyOTP = "https://gameserver.example/wservice/v0.2/verify_otp.php";

        public const string login_with_FB = "https://gameserver.example/wservice/v0.2/login_with_fb.php";
        /// <summary>
        /// This resolves to the same endpoint as register_with_number, so any difference between
        /// the two registrations must come from what is sent, not the address.
        /// </summary>
        public const string register_with_FB = "https://gameserver.example/wservice/v0.2/register.php";

        public const string register_with_number = "https://gameserver.example/wservice/v0.2/register.php";
        public const string register_Bot_User = "https://gameserver.example/wservice/v0.2/register_bot.php";

        public const string dashboard = "https://gameserver.example/wservice/v0.2/dashboard.php";
        public const string table_Action = "https://gameserver.example/wservice/v0.2/table_action.php";

        public const string add_Money = "https://gameserver.example/wservice/v0.2/add_money.php";
        public const string withdraw_Money = "https://gameserver.example/wservice/v0.2/withdraw_money.php";
        public const string get_Balance = "https://gameserver.example/wservice/v0.2/get_money_by_user.php";

        public const string unique_roundID = "https://gameserver.example/wservice/v0.2/generate_unique_code.php";
        public const string get_Friends_Details = "https://gameserver.example/wservice/v0.2/get_friends_details.php";
        public const string create_Private_Table = "https://gameserver.example/wservice/v0.2/create_private_table.php";

    }
}
