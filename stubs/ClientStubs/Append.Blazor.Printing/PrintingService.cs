// Stand-in for the Append.Blazor.Printing package (not served here): the hub only registers the service
// and injects it (CanvasPDFViewer), it calls none of its members, so none are written.
namespace Append.Blazor.Printing;

public interface IPrintingService
{
}

public class PrintingService : IPrintingService
{
}
