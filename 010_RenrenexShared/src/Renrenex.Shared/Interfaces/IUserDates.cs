/*
 * Audit stamp contracts. IUserDates combines the created, modified and deleted stamps, and each
 * stamp pairs a timestamp with user name and uid strings.
 */
using System;

namespace Renrenex.Shared;

public interface IUserDates : IUserDateCreated, IUserDateModified, IUserDateDeleted
{
}

public interface IUserDateCreated
{
    DateTime Created { get; set; }

    string CreatedBy { get; set; }

    string CreatedByUid { get; set; }
}

public interface IUserDateModified
{
    DateTime Modified { get; set; }

    string ModifiedBy { get; set; }

    string ModifiedByUid { get; set; }
}

public interface IUserDateDeleted
{
    /// <summary>
    /// Unlike Created and Modified, this is nullable, so an implementer can leave the deletion time
    /// unset.
    /// </summary>
    DateTime? Deleted { get; set; }

    string DeletedBy { get; set; }

    string DeletedByUid { get; set; }
}
