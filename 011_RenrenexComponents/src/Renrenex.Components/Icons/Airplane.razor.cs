namespace Renrenex.Components.Icons;

public partial class Airplane
{

}
