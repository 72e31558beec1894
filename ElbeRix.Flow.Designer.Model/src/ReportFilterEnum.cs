/*
 * Names the report filter kinds, including activity, type, dates, role, id and name.
 */
namespace ElbeRix.Flow.Designer.Model
{
    public enum ReportFilterEnum
    {
        ACTIVE,
        TYPE,
        ACCESS_LEVEL,
        SYNC_SOURCE,
        CREATION_DATE,
        LOGIN_DATE,
        FILTER_FROM_DATE,
        FILTER_TO_DATE,
        ROLE,
        ID,
        NAME
    }
}
