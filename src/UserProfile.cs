/// <summary>The logged-in player: ids, table, seat, balance and the app's commission.</summary>
public class UserProfile : Singleton<UserProfile>
{
    public string[] currentSeats;
    public int seatNo;
    public string tableId;
    public string loginUserID;
    public int totalMoney;
    public string appCommission;
}
