namespace Renrenex.Shared;

/// <summary>
/// An entry of an associate's work schedule, as api/associate/getschedule/{wda} returns them.
/// </summary>
public class AssociateSchedule
{
}
