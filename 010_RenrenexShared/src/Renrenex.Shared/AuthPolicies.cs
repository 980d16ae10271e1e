/*
 * Defines named role-based authorization policies and registers them with ASP.NET Core. Each
 * static property builds an AuthPolicy that pairs a policy name with the roles that satisfy it.
 * AddHubAuthorization then calls AddPolicy for each name, passing that property's Roles to
 * RequireRole. RequireRole passes when the user holds any one of the listed roles, so the lists
 * form a hierarchy: most include "admins.super" and "Admins", and each feature's writer policy
 * also lists that feature's super role.
 */
using Microsoft.AspNetCore.Authorization;

namespace Renrenex.Shared;

/// <summary>
/// Every property uses "=&gt;", so each read builds a new AuthPolicy and a new role array; two
/// reads of the same property return separate instances.
/// </summary>
public static class AuthPolicies
{
    #region Admins

    /// <summary>
    /// Only the "admins.super" role satisfies this policy. Because most later lists begin with that
    /// role, a user holding it also passes those policies.
    /// </summary>
    public static AuthPolicy SuperAdmin => new("admins.super", ["admins.super"]);
    /// <summary>
    /// The super role is listed too, so a user with only "admins.super" satisfies "Admins".
    /// </summary>
    public static AuthPolicy Admin => new("Admins", ["admins.super", "Admins"]);

    #endregion

    #region TemplateWriter
    public static AuthPolicy TemplateSuper => new("templates.super", ["admins.super", "Admins", "templates.super"]);
    /// <summary>
    /// Order inside the list does not matter, because only membership is tested. For example, a
    /// user with only "templates.super" passes TemplateWriter, but a user with only
    /// "templates.write" fails TemplateSuper.
    /// </summary>
    public static AuthPolicy TemplateWriter => new("templates.write", ["admins.super", "Admins", "templates.write", "templates.super"]);

    #endregion

    #region FormTemplateWriter
    public static AuthPolicy FormTemplateSuper => new("formtemplate.super", ["admins.super", "Admins", "formtemplate.super"]);
    public static AuthPolicy FormTemplateWriter => new("formtemplate.write", ["admins.super", "Admins", "formtemplate.write", "formtemplate.super"]);
    #endregion


    #region OrganizationWriter
    public static AuthPolicy OrganizationSuper => new("organizations.super", ["admins.super", "Admins", "organizations.super"]);
    public static AuthPolicy OrganizationWriter => new("organizations.write", ["admins.super", "Admins", "organizations.write", "organizations.super"]);
    #endregion

    #region ClientLogosWriter
    public static AuthPolicy ClientLogosSuper => new("clientlogos.super", ["admins.super", "Admins", "clientlogos.super"]);
    public static AuthPolicy ClientLogosWriter => new("clientlogos.write", ["admins.super", "Admins", "clientlogos.write", "clientlogos.super"]);
    #endregion

    #region Experimental
    /// <summary>
    /// Neither admin role appears here, so administrators need the "experimental" role itself to
    /// pass.
    /// </summary>
    public static AuthPolicy Experimental => new("experimental", ["experimental"]);
    /// <summary>
    /// A user with the general "experimental" role also passes this narrower policy.
    /// </summary>
    public static AuthPolicy ExperimentalExpenseKeeper => new("experimental.expensekeeper", ["experimental", "experimental.expensekeeper"]);
    #endregion

    #region InformationTechnology
    /// <summary>
    /// This policy accepts "admins.super" but not "Admins", so plain admins fail "it.write".
    /// </summary>
    public static AuthPolicy InformationTechnology => new("it.write", ["admins.super", "it.write"]);
    #endregion

    #region PrintRoomWriter

    public static AuthPolicy PrintRoomSuper => new("printroom.super", ["admins.super", "Admins", "printroom.super"]);
    public static AuthPolicy PrintRoomWriter => new("printroom.write", ["admins.super", "Admins", "printroom.write", "printroom.super"]);
    #endregion

    #region AdeskConstructionCloudWriter

    public static AuthPolicy AdeskConstructionCloudSuper => new("acc.super", ["admins.super", "Admins", "acc.super"]);
    public static AuthPolicy AdeskConstructionCloudWriter => new("acc.write", ["admins.super", "Admins", "acc.write", "acc.super"]);
    #endregion

    #region AccountingWriter

    public static AuthPolicy AccountingSuper => new("accounting.super", ["admins.super", "Admins", "accounting.super"]);
    public static AuthPolicy AccountingWriter => new("accounting.write", ["admins.super", "Admins", "accounting.super", "accounting.write"]);
    #endregion

    #region SealsRegistrationWriter

    public static AuthPolicy SealsRegistrationSuper => new("sealsregistration.super", ["admins.super", "Admins", "sealsregistration.super"]);
    public static AuthPolicy SealsRegistrationWriter => new("sealsregistration.writer", ["admins.super", "Admins", "sealsregistration.super", "sealsregistration.writer"]);
    #endregion

    #region QualityControlWriter

    public static AuthPolicy QualityControlSuper => new("qualitycontrol.super", ["admins.super", "Admins", "qualitycontrol.super"]);
    public static AuthPolicy QualityControlWriter => new("qualitycontrol.writer", ["admins.super", "Admins", "qualitycontrol.super", "qualitycontrol.writer"]);
    #endregion

    #region AssociateDesignationWriter

    public static AuthPolicy AssociateDesignationSuper => new("associatedesignation.super", ["admins.super", "Admins", "associatedesignation.super"]);
    public static AuthPolicy AssociateDesignationWriter => new("associatedesignation.writer", ["admins.super", "Admins", "associatedesignation.super", "associatedesignation.writer"]);
    #endregion

    #region CITrackingWriter

    /// <summary>
    /// Both CITracking policies also accept "experimental", so any user with that role passes the
    /// super and writer checks alike.
    /// </summary>
    public static AuthPolicy CITrackingSuper => new("citracking.super", ["admins.super", "Admins", "citracking.super", "experimental"]);
    public static AuthPolicy CITrackingWriter => new("citracking.writer", ["admins.super", "Admins", "citracking.super", "citracking.writer", "experimental"]);
    #endregion

    #region HelpDocWriter

    public static AuthPolicy HelpDocSuper => new("helpdoc.super", ["admins.super", "Admins", "helpdoc.super"]);
    public static AuthPolicy HelpDocWriter => new("helpdoc.writer", ["admins.super", "Admins", "helpdoc.super", "helpdoc.writer"]);
    #endregion

    #region FileTemplateWriter

    /// <summary>
    /// Only a super policy exists for file templates. Its role is also one of those accepted by
    /// RolesWriter.
    /// </summary>
    public static AuthPolicy FileTemplateSuper => new("filetemplate.super", ["admins.super", "Admins", "filetemplate.super"]);
    #endregion

    /// <summary>
    /// Accepts the two admin roles, "roles.write", and ten feature super roles. "templates.super",
    /// "printroom.super" and "citracking.super" are not among them, so a user holding only
    /// "printroom.super" fails "roles.write".
    /// </summary>
    public static AuthPolicy RolesWriter => new("roles.write", [
        "admins.super",
        "Admins",
        "roles.write",
        "organizations.super",
        "clientlogos.super",
        "formtemplate.super",
        "acc.super",
        "accounting.super",
        "sealsregistration.super",
        "helpdoc.super",
        "associatedesignation.super",
        "qualitycontrol.super",
        "filetemplate.super"
    ]);

    /// <summary>
    /// The policy is named "wdassociate", but its only role is "authenticated", so it grants
    /// exactly what the "authenticated" policy grants.
    /// </summary>
    public static AuthPolicy WDAssociate => new("wdassociate", ["authenticated"]);





    /// <summary>
    /// The policy names passed to AddPolicy are typed again as string literals rather than read
    /// from the properties. A property's first constructor argument and its registered name
    /// therefore have to be kept equal by hand. Authorization looks policies up by the string
    /// registered here.
    /// </summary>
    public static void AddHubAuthorization(this AuthorizationOptions options)
    {
        // No AuthPolicy property backs this policy. It checks for a role literally named
        // "authenticated", which a signed-in user passes only if their role claims include that
        // name.
        options.AddPolicy("authenticated", policy =>
            policy.RequireRole("authenticated"));

        //Template
        options.AddPolicy("admins.super", policy =>
            policy.RequireRole(SuperAdmin.Roles));
        options.AddPolicy("Admins", policy =>
            policy.RequireRole(Admin.Roles));
        // Each registration reads the property again and uses only its Roles; the name given to
        // the constructor plays no part here.
        options.AddPolicy("templates.write", policy =>
            policy.RequireRole(TemplateWriter.Roles));
        options.AddPolicy("templates.super", policy =>
            policy.RequireRole(TemplateSuper.Roles));

        //Form Templates
        options.AddPolicy("formtemplate.write", policy =>
            policy.RequireRole(FormTemplateWriter.Roles));
        options.AddPolicy("formtemplate.super", policy =>
            policy.RequireRole(FormTemplateSuper.Roles));

        //Organizations
        options.AddPolicy("organizations.write", policy =>
            policy.RequireRole(OrganizationWriter.Roles));
        options.AddPolicy("organizations.super", policy =>
            policy.RequireRole(OrganizationSuper.Roles));


        // Client Logo
        options.AddPolicy("clientlogos.write", policy =>
            policy.RequireRole(ClientLogosWriter.Roles));
        options.AddPolicy("clientlogos.super", policy =>
            policy.RequireRole(ClientLogosSuper.Roles));

        // Experimental
        options.AddPolicy("experimental", policy =>
            policy.RequireRole(Experimental.Roles));
        options.AddPolicy("experimental.expensekeeper", policy =>
            policy.RequireRole(ExperimentalExpenseKeeper.Roles));

        //InformationTechnology
        options.AddPolicy("it.write", policy =>
            policy.RequireRole(InformationTechnology.Roles));

        //RoleSelector
        options.AddPolicy("roles.write", policy =>
            policy.RequireRole([.. RolesWriter.Roles]));

        //PrintRoomWriter
        options.AddPolicy("printroom.write", policy =>
            policy.RequireRole(PrintRoomWriter.Roles));
        // Print room super and writer follow the same pattern as the other features: the writer
        // list includes "printroom.super", so super users pass both.
        options.AddPolicy("printroom.super", policy =>
            policy.RequireRole(PrintRoomSuper.Roles));

        //AdeskConstructionCloudWriter
        options.AddPolicy("acc.write", policy =>
            policy.RequireRole(AdeskConstructionCloudWriter.Roles));
        options.AddPolicy("acc.super", policy =>
            policy.RequireRole(AdeskConstructionCloudSuper.Roles));

        //AccountingWriter
        options.AddPolicy("accounting.write", policy =>
            policy.RequireRole(AccountingWriter.Roles));
        // Accounting's writer list puts "accounting.super" before "accounting.write". The outcome
        // is unchanged, since any one matching role satisfies RequireRole.
        options.AddPolicy("accounting.super", policy =>
            policy.RequireRole(AccountingSuper.Roles));

        //SealsRegistration
        options.AddPolicy("sealsregistration.writer", policy =>
            policy.RequireRole(SealsRegistrationWriter.Roles));
        // The seals registration, quality control, associate designation, help doc and CITracking
        // writer policies are registered under names ending in ".writer", while the other writer
        // policies end in ".write". A lookup that uses the other suffix finds no policy.
        options.AddPolicy("sealsregistration.super", policy =>
            policy.RequireRole(SealsRegistrationSuper.Roles));

        //Quality Control
        options.AddPolicy("qualitycontrol.writer", policy =>
            policy.RequireRole(QualityControlWriter.Roles));
        options.AddPolicy("qualitycontrol.super", policy =>
            policy.RequireRole(QualityControlSuper.Roles));

        //AssociateDesignationWriter
        options.AddPolicy("associatedesignation.writer", policy =>
            policy.RequireRole(AssociateDesignationWriter.Roles));
        options.AddPolicy("associatedesignation.super", policy =>
            policy.RequireRole(AssociateDesignationSuper.Roles));

        //HelpDoc
        options.AddPolicy("helpdoc.writer", policy =>
            policy.RequireRole(HelpDocWriter.Roles));
        // "helpdoc.super" is one of the roles RolesWriter accepts, so a help doc super user also
        // passes "roles.write".
        options.AddPolicy("helpdoc.super", policy =>
            policy.RequireRole(HelpDocSuper.Roles));

        //FileTemplateSuper
        options.AddPolicy("filetemplate.super", policy =>
            policy.RequireRole(FileTemplateSuper.Roles));

        //WD Associate
        options.AddPolicy("wdassociate", policy =>
            policy.RequireRole(WDAssociate.Roles));

        //CITracking
        options.AddPolicy("citracking.super", policy =>
            policy.RequireRole(CITrackingSuper.Roles));
        // Every registered name in this method is distinct, so the order of the AddPolicy calls
        // has no effect on which policy a name resolves to.
        options.AddPolicy("citracking.writer", policy =>
            policy.RequireRole(CITrackingWriter.Roles));
    }
}
