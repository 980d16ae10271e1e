/*
 * Holds the columns of one transmittal with its Recipients and Remarks, which both point back
 * through TransmittalID and Transmittal.
 */
namespace Renrenex.Shared;

/// <summary>
/// A transmittal of the former system (read from its view).
/// </summary>
public class TransmittalOriginal
{
    public int TransmittalID { get; set; }
    public string Account { get; set; }
    public int AccountID { get; set; }
    public string Concept { get; set; }
    public string ConceptCode { get; set; }
    public string Division { get; set; }
    public string EnteredBy { get; set; }
    public int FaxPages { get; set; }
    public string JobNumber { get; set; }
    public string Project { get; set; }
    /// <summary>
    /// ProposalAmount is decimal, so currency amounts stay exact.
    /// </summary>
    public decimal ProposalAmount { get; set; }
    public string ProposalNum { get; set; }
    public string ShippedByCRAP { get; set; }
    public string SignatureLine { get; set; }
    public int Type { get; set; }
    public DateTime Created { get; set; }
    public string CreatedBy { get; set; }
    public DateTime Modified { get; set; }
    public string ModifiedBy { get; set; }
    /// <summary>
    /// Recipients and Remarks have no initialiser, so they stay null until set or loaded.
    /// </summary>
    public List<TransmittalRecipientOriginal> Recipients { get; set; }
    public List<TransmittalRemarkOriginal> Remarks { get; set; }
}
