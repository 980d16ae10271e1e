/*
 * Shared enums for questionnaire publish state, system setting kind and user access level, whose
 * Admin value jumps to 999.
 */
namespace Renrenex.Shared
{
    public enum QuestionnaireStatus
    {
        Draft = 0,
        Published = 1
    }

    public enum SystemSettingType
    {
        Default = 0,
        HelpDoc = 1
    }

    public enum UserAccessLevel
    {
        Default = 0,
        TemplateCreator = 1,
        Admin = 999
    }
}
