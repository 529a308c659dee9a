namespace EvteFen.Model.Login
{
    /// <summary>
    /// Defines the state of the current user for login
    /// </summary>
    public enum UserStateModel
    {
        /// <summary>
        /// Account states run from New through Deleted, and the order matters if values are
        /// compared or stored as numbers.
        /// </summary>
        New,
        Confirmed,
        Active,
        Inactive,
        Blocked,
        Closed,
        Deleted
    }
}
