namespace SBO.AddonLogic.Model
{
    /// <summary>
    /// Role of an employee's remote access; the integer values are the role combo box's values.
    /// </summary>
    public enum EmployeeRemoterAccessRole
    {
        User = 0,
        Administrator = 1
    }
}
