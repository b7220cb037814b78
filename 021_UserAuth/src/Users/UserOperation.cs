namespace UserAuth.Users;

/// <summary>
/// Change reported by <see cref="UserEditionEventArgs"/>. The users manager raises Added, Removed
/// and Updated; Add and Update are other names for the same changes.
/// </summary>
public enum UserOperation
{
    Added,
    Removed,
    Updated,
    Replace,
    Add = Added,
    Update = Updated,
}
