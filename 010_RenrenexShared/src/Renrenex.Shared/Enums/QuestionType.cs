/*
 * Kinds of question, each tagged with a Display attribute whose Name is a short lowercase label
 * that can be read through data annotations.
 */
using System.ComponentModel.DataAnnotations;

namespace Renrenex.Shared;

public enum QuestionType
{
    [Display(Name = "text")]
    Text = 0,

    [Display(Name = "yes/no")]
    YesNo = 1,

    /// <summary>
    /// The numbers are set explicitly and skip 2, 13 and 15. A new member needs its own explicit
    /// value that clashes with no existing one.
    /// </summary>
    [Display(Name = "pick list")]
    PickList = 3,

    [Display(Name = "multiple selection")]
    MultipleSelection = 4,

    [Display(Name = "drop down")]
    DropDown = 5,

    [Display(Name = "address")]
    Address = 6,

    [Display(Name = "contact")]
    Contact = 7,

    [Display(Name = "group")]
    Group = 8,

    [Display(Name = "fee")]
    Fee = 9,

    [Display(Name = "datetime")]
    DateTime = 10,

    [Display(Name = "image")]
    Image = 11,

    [Display(Name = "number")]
    Number = 12,

    [Display(Name = "client and concept")]
    ClientConcept = 14,

    [Display(Name = "project and task")]
    ProjectTask = 16,

    [Display(Name = "wd associate")]
    Associate = 17,

    [Display(Name = "textrich")]
    TextRich = 18,

    [Display(Name = "information")]
    Information = 19,

    [Display(Name = "dropdown list of wd associates to select from")]
    AssociateDropDown = 20
}
