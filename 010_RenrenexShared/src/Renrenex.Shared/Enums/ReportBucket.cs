/*
 * Three report buckets, recent, pinned and all, numbered 0 to 2.
 */
namespace Renrenex.Shared;

public enum ReportBucket
{
    Recent = 0,
    Pinned = 1,
    All = 2
}
