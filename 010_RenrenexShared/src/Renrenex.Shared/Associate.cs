/*
 * Carries an associate's identity, contact and organisation details as plain strings, with no
 * behaviour of its own.
 */
namespace Renrenex.Shared;

/// <summary>
/// An associate (a member of the firm's staff), as the HR view and Microsoft Graph describe them.
/// </summary>
public class Associate
{
    /// <summary>
    /// Ten properties carry ITFilterable; UserID, Fullname, Extension, Department, LaborCode,
    /// Supervisor and EmailSignature do not.
    /// </summary>
    [ITFilterable]
    public string WDNumber { get; set; }
    public string UserID { get; set; }
    [ITFilterable]
    public string Email { get; set; }
    public string Fullname { get; set; }
    [ITFilterable]
    public string FirstName { get; set; }
    [ITFilterable]
    public string LastName { get; set; }
    [ITFilterable]
    public string Title { get; set; }
    [ITFilterable]
    public string WorkPhone { get; set; }
    public string Extension { get; set; }
    [ITFilterable]
    public string Mobile { get; set; }
    [ITFilterable]
    public string HomeState { get; set; }
    [ITFilterable]
    public string Location { get; set; }
    /// <summary>
    /// Department and DepartmentName are separate strings, and only DepartmentName carries
    /// ITFilterable.
    /// </summary>
    public string Department { get; set; }
    [ITFilterable]
    public string DepartmentName { get; set; }
    public string LaborCode { get; set; }
    public string Supervisor { get; set; }
    public string EmailSignature { get; set; }
}
