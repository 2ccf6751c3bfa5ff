namespace ValreTra.FarmManager.Shell.Data
{
    /// <summary>
    /// Permission Allowed
    /// </summary>
    public enum PermissionAllowed { Yes, No, Password, SecondPassword, FirstPassword }
}
