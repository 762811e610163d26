using Rewired;
using System.Collections.Generic;

/// <summary>
/// Per-user registration state; users is a static table keyed by int and shared by all code in the
/// process.
/// </summary>
internal class CPSNUser
{
    public bool IsRegistered { get; set; } = false;
    public bool RegistrationChangePending { get; set; } = false;
    /// <summary>
    /// Stays null until a Rewired player is assigned.
    /// </summary>
    public Player Player { get; set; } = null;


    // Table of differential user information, not centralized because the two examples use the table
    // differently. Also this IDValidity example registers several fake users in the registration
    // step and I do not want to pollute the main user registration data.
    public static Dictionary<int, CPSNUser> users = new Dictionary<int, CPSNUser>();
}
