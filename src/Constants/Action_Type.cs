namespace Constants
{
    /// <summary>The table actions that the web service records; the name is sent as action_type.</summary>
    public enum Action_Type
    {
        boot,
        blind,
        chal,
        show,
        sideshow,
        win,
        draw,
    }
}
